/*
 * Pairs a timestamp with a Position, which may be left null.
 */
using System;

namespace Telvovik.Plugin.ObservationReductionApproximation.ObservationTypes
{
    public class PositionObservation
    {
        public DateTime Timestamp { get; set; }
        public Position Value { get; set; }
    }
}
