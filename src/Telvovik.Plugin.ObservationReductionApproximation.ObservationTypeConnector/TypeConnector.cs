/*
 * Connects untyped input objects to the reduction and approximation routines. Each public method
 * maps the integer mode to an algorithm type and rebuilds its inputs as typed observations or
 * positions by reading properties through reflection. It then hands them to the static routines in
 * PointsApproximation or PointsReduction. The converters keep no shared state, so the methods can
 * be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvovik.Plugin.ObservationReductionApproximation.ObservationTypes;
using Telvovik.Plugin.ObservationReductionApproximation.ReductionApproximation;
using System.Reflection;

namespace Telvovik.Plugin.ObservationReductionApproximation.ObservationTypeConnector
{
    public class TypeConnector : ITypeConnector
    {
        public List<PositionValueObservation> Approximation(object[] positions, List<object[]> rpmValues, int type)
        {
            AlgType Alg;
            // Only 0 selects Linear; any other value, such as 1 or -3, selects Geographical.
            if (type == 0)
                Alg = AlgType.Linear;
            else
                Alg = AlgType.Geographical;

            // A null positions array, rpmValues list or inner array throws from Select, while null
            // elements pass through as null observations; order of lists and arrays is kept.
            return PointsApproximation.Approximation(positions.Select(a => ToPositionObservation(a)).ToArray(), rpmValues.Select(a => a.Select(b => ToDoubleObservation(b)).ToArray()).ToList(), Alg);
        }
        
        public Position[] DouglasPeuckerAngleDist(object[] pointList, double epsilon, int type)
        {
            AlgType Alg;
            if (type == 0)
                Alg = AlgType.Linear;
            else
                Alg = AlgType.Geographical;

            // Elements are read directly as positions rather than observations, so only their
            // Altitude, Latitude and Longitude properties matter.
            return PointsReduction.DouglasPeuckerAngleDist(pointList.Select(a => ToPosition(a)).ToArray(), epsilon, Alg);
        }

        /// <summary>
        /// Matches the Timestamp and Value property names case-sensitively; a missing property
        /// keeps its default, so a type without Timestamp yields DateTime.MinValue.
        /// </summary>
        private PositionObservation ToPositionObservation(object p)
        {
            if (p == null) return null;

            string propName;
            DateTime timestamp = new DateTime();
            object value = null;
            foreach (PropertyInfo pinfo in p.GetType().GetRuntimeProperties().ToArray())
            {
                // Indexers are skipped because GetValue without index arguments would throw for
                // them.
                if (pinfo.GetIndexParameters().Length == 0)
                {
                    propName = pinfo.Name;

                    if (propName == "Timestamp")
                    {
                        // The unboxing cast throws if Timestamp holds anything other than a
                        // DateTime, including null.
                        timestamp = (DateTime)pinfo.GetValue(p);
                    }
                    if (propName == "Value")
                    {
                        value = pinfo.GetValue(p);
                    }
                }
            }

            PositionObservation po = new PositionObservation();
            po.Timestamp = timestamp;
            // Value is itself converted as a position, so a null Value gives a null Position
            // inside a non-null observation.
            po.Value = ToPosition(value);

            return po;
        }

        /// <summary>
        /// Missing coordinate properties stay 0; for example, an object with only Latitude 45
        /// becomes latitude 45, longitude 0, altitude 0.
        /// </summary>
        private Position ToPosition(object p)
        {
            if (p == null) return null;

            string propName;
            double altitude = 0;
            double latitude = 0;
            double longitude = 0;
            foreach (PropertyInfo pinfo in p.GetType().GetRuntimeProperties().ToArray())
            {
                if (pinfo.GetIndexParameters().Length == 0)
                {
                    propName = pinfo.Name;

                    if (propName == "Altitude")
                    {
                        // Each cast needs a boxed double exactly; an int or float property value
                        // throws instead of converting.
                        altitude = (double)pinfo.GetValue(p);
                    }
                    if (propName == "Latitude")
                    {
                        latitude = (double)pinfo.GetValue(p);
                    }
                    if (propName == "Longitude")
                    {
                        longitude = (double)pinfo.GetValue(p);
                    }
                }
            }

            Position result = new Position()
            {
                Altitude = altitude,
                Latitude = latitude,
                Longitude = longitude
            };

            return result;
        }

        /// <summary>
        /// Follows the same reflection pattern as ToPositionObservation, but Value must be a boxed
        /// double and is stored directly.
        /// </summary>
        private DoubleObservation ToDoubleObservation(object p)
        {
            if (p == null) return null;

            string propName;
            DateTime timestamp = new DateTime();
            double value = 0;
            foreach (PropertyInfo pinfo in p.GetType().GetRuntimeProperties().ToArray())
            {
                if (pinfo.GetIndexParameters().Length == 0)
                {
                    propName = pinfo.Name;

                    if (propName == "Timestamp")
                    {
                        timestamp = (DateTime)pinfo.GetValue(p);
                    }
                    if (propName == "Value")
                    {
                        value = (double)pinfo.GetValue(p);
                    }
                }
            }
            DoubleObservation result = new DoubleObservation();
            result.Timestamp = timestamp;
            result.Value = value;

            return result;
        }
    }
}
