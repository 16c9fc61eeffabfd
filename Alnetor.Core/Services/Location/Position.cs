namespace Alnetor.Core.Services.Location
{
    /// <summary>
    /// Position on the planet
    /// </summary>
    public class Position
    {

        /// <summary>
        /// Default constructor, sets Latitude and Longitude to zero
        /// </summary>
        public Position()
        {
        }

        /// <summary>
        /// Latitude in degrees
        /// </summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Longitude in degrees
        /// </summary>
        public double Longitude { get; set; }
    }
}
