/*
 * Holds one merged row: a time, an optional position, nullable values and a note.
 */
using System;

namespace Telvovik.Plugin.ObservationReductionApproximation.ObservationTypes
{
    public class PositionValueObservation
    {
        public DateTime Timestamp { get; set; }
        public Position Position { get; set; }
        public double?[] Values { get; set; }
        public string Note { get; set; }
    }
}
