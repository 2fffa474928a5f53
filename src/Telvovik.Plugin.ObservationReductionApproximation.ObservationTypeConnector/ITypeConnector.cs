/*
 * Declares the entry points that take loosely typed observation and point objects plus an integer
 * mode selector, and return approximated observations or reduced positions.
 */
using System.Collections.Generic;
using Telvovik.Plugin.ObservationReductionApproximation.ObservationTypes;
using Telvovik.Plugin.ObservationReductionApproximation.ReductionApproximation;

namespace Telvovik.Plugin.ObservationReductionApproximation.ObservationTypeConnector
{
    public interface ITypeConnector
    {
        List<PositionValueObservation> Approximation(object[] positions, List<object[]> rpmValues, int type);
        Position[] DouglasPeuckerAngleDist(object[] pointList, double epsilon, int type);
    }
}
