/*
 * Plain longitude and latitude pair held as doubles.
 */
namespace Alnetor.Core.DataTransferObjects.Location
{
    public class LocationObject
    {
        public double Longitude { get; set; }

        public double Latitude { get; set; }
    }
}
