/*
 * A place name with its coordinates, as returned by GetCoordinatesAndLocation.
 */
namespace Shride.Models
{
    public class LocationBundle
    {
        public string locationName;
        public double lat;
        public double lng;
    }
}
