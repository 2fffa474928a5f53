/*
 * Pairs a timestamp with one numeric reading, using plain settable properties.
 */
using System;

namespace Telvovik.Plugin.ObservationReductionApproximation.ObservationTypes
{
    public class DoubleObservation
    {
        public DateTime Timestamp { get; set; }
        public double Value { get; set; }
    }
}
