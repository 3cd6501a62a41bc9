/*
 * Map-side data access: POIs within a radius of a point, the total count of inspected units, and a
 * unit's location by its code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalsaVexModel;

namespace JalsaVex.Services
{
    public interface IPoiService
    {
        Task<IEnumerable<POI>> GetPointsOfInterestNear(double longitude, double latitude, double radius, int limit);

        Task<int> GetTotalNumberOfControls();

        Task<Geometry> GetLocationFromUACode(string uaCode);
    }
}
