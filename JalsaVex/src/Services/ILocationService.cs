/*
 * Gives the device's position asynchronously; the token is optional.
 */
using System.Threading;
using System.Threading.Tasks;

namespace JalsaVex.Services
{
    public interface ILocationService
    {
        Task<Position> GetPositionAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
