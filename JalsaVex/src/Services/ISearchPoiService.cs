/*
 * Searches units by agreement, or by name, postal code and city; callers cancel through the
 * CancellationTokenSource they pass in.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JalsaVexModel;

namespace JalsaVex.Services
{
    public interface ISearchPoiService
    {
        Task<IEnumerable<UnitOfActivity>> SearchUnitOfActivitiesWithAgreement(string agreement, CancellationTokenSource cts);

        Task<IEnumerable<UnitOfActivity>> SearchUnitOfActivities(CancellationTokenSource cts, string name, string zip, string city);
    }
}
