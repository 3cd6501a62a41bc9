using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Location;
using JalsaVex.Services;

namespace JalsaVex.Droid.Core
{
    /// <summary>
    /// The last position known to the fused location provider of Google Play Services, or null
    /// when there is none.
    /// </summary>
    public class LocationService : ILocationService
    {
        private Context context;

        public LocationService(Context context)
        {
            this.context = context;
        }

        public async Task<Position> GetPositionAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var location = await LocationServices.GetFusedLocationProviderClient(context).GetLastLocationAsync();

            if (location == null)
            {
                return null;
            }

            return new Position
            {
                Latitude = location.Latitude,
                Longitude = location.Longitude
            };
        }
    }
}
