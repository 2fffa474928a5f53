/*
 * Holds a geographic point with altitude; each property defaults to zero.
 */
namespace Telvovik.Plugin.ObservationReductionApproximation.ObservationTypes
{
    public class Position
    {
        public double Altitude { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
