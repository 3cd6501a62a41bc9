/*
 * A latitude and longitude pair, as the location service returns it.
 */
namespace JalsaVex.Services
{
    public class Position
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
