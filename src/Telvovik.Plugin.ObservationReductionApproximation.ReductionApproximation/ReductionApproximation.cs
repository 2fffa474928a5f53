/*
 * Merges a position track and several numeric series onto one timeline and fills their gaps by
 * interpolation, and separately thins a position track with a Douglas-Peucker style reduction.
 * Approximation keys every sample by timestamp ticks and sorts the merged records. It then fills
 * missing positions between known ones, either by straight-line proportion or by moving along a
 * rhumb line, and fills each value series by the same proportion. Positions and values before the
 * first or after the last known sample stay null. AlgType picks the interpolation or distance
 * formula in both classes.
 */
using Telvovik.Plugin.ObservationReductionApproximation.Geometrix;
using Telvovik.Plugin.ObservationReductionApproximation.ObservationTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvovik.Plugin.ObservationReductionApproximation.ReductionApproximation
{
    public class PointsApproximation
    {
        /// <summary>
        /// Returns one record per distinct tick count, sorted ascending; Values[i] belongs to
        /// rpmValues[i], and Note records which fields were filled in rather than observed.
        /// </summary>
        public static List<PositionValueObservation> Approximation(PositionObservation[] positions, List<DoubleObservation[]> rpmValues, AlgType type)
        {
            // Keyed by Ticks so that a position and values at exactly the same instant merge into
            // one record; a later sample with the same tick count overwrites the earlier one.
            Dictionary<long, PositionValueObservation> points = new Dictionary<long, PositionValueObservation>();

            int valuesLength = rpmValues.Count;

            foreach (PositionObservation p in positions)
            {

                if (points.ContainsKey(p.Timestamp.Ticks))
                {
                    points[p.Timestamp.Ticks].Position = p.Value;
                    points[p.Timestamp.Ticks].Timestamp = p.Timestamp;
                    points[p.Timestamp.Ticks].Note = "";
                }
                else
                    points.Add(p.Timestamp.Ticks, new PositionValueObservation() { Position = p.Value, Timestamp = p.Timestamp, Values = new double?[valuesLength] });
            }

            // Each series writes only its own slot i; a tick first seen here creates a record
            // whose Position stays null until the fill pass below.
            for (int i = 0; i < valuesLength; i++)
                foreach (DoubleObservation ob in rpmValues[i])
                {

                    if (points.ContainsKey(ob.Timestamp.Ticks))
                    {
                        points[ob.Timestamp.Ticks].Values[i] = ob.Value;
                        points[ob.Timestamp.Ticks].Timestamp = ob.Timestamp;
                        points[ob.Timestamp.Ticks].Note = "";
                    }
                    else
                    {
                        PositionValueObservation pv_ob = new PositionValueObservation() { Values = new double?[valuesLength], Timestamp = ob.Timestamp };
                        pv_ob.Values[i] = ob.Value;
                        points.Add(ob.Timestamp.Ticks, pv_ob);
                    }
                }

            List<PositionValueObservation> observations = points.Values.ToList();

            // Both fill passes depend on this order, because they treat neighbours in the list as
            // neighbours in time.
            observations.Sort(delegate(PositionValueObservation a, PositionValueObservation b)
            {
                return a.Timestamp.Ticks.CompareTo(b.Timestamp.Ticks);
            });

            // index holds the last record with a known position; -1 means none seen yet, so
            // records before the first known position are never filled.
            int index = -1;
            for (int i = 0; i < observations.Count; i++)
            {
                if (observations[i].Position != null)
                {
                    if (index != -1)
                    {
                        // Walks back over the records strictly between the two known positions;
                        // when they are adjacent, j starts equal to index and the loop body never
                        // runs.
                        for (int j = i - 1; j != index; j--)
                        {
                            switch (type)
                            {
                                case AlgType.Linear:
                                    observations[j].Note += "Position calculated linear";
                                    observations[j].Position = LinearPoint(observations[index].Position, observations[i].Position, observations[index].Timestamp, observations[i].Timestamp, observations[j].Timestamp);
                                    break;
                                case AlgType.Geographical:
                                    observations[j].Note += "Position calculated geographical";
                                    observations[j].Position = GeoPoint(observations[index].Position, observations[i].Position, observations[index].Timestamp, observations[i].Timestamp, observations[j].Timestamp);
                                    break;
                            }
                        }
                    }
                    // Set after filling, so the next gap is bounded on the left by this known
                    // position.
                    index = i;
                }
            }

            // Each series is filled independently, with its own anchor, from its own known samples
            // only.
            for (int value = 0; value < valuesLength; value++)
            {
                index = -1;
                for (int i = 0; i < observations.Count; i++)
                {

                    if (observations[i].Values[value].HasValue)
                    {
                        if (index != -1)
                        {
                            for (int j = i - 1; j != index; j--)
                            {
                                observations[j].Note += "Value " + value + " calculated";
                                // Both anchors passed the HasValue test, so the casts read
                                // observed values; filled records lie behind i and never become
                                // anchors.
                                observations[j].Values[value] = Proportion(observations[index].Timestamp.Ticks, observations[i].Timestamp.Ticks, observations[j].Timestamp.Ticks, (double)observations[index].Values[value], (double)observations[i].Values[value]);
                            }
                        }
                    }
                    // Moves the anchor to every record holding this value, whether or not a gap
                    // was filled before it.
                    if (observations[i].Values[value].HasValue)
                        index = i;
                }
            }

            return observations;
        }

        /// <summary>
        /// Interpolates altitude, latitude and longitude separately with Proportion, as independent
        /// straight-line quantities.
        /// </summary>
        private static Position LinearPoint(Position p1, Position p2, DateTime dt1, DateTime dt2, DateTime dt_new)
        {
            double alt = Proportion(dt1.Ticks, dt2.Ticks, dt_new.Ticks, p1.Altitude, p2.Altitude);
            double lat = Proportion(dt1.Ticks, dt2.Ticks, dt_new.Ticks, p1.Latitude, p2.Latitude);
            double lon = Proportion(dt1.Ticks, dt2.Ticks, dt_new.Ticks, p1.Longitude, p2.Longitude);

            return new Position() { Altitude = alt, Latitude = lat, Longitude = lon };
        }

        /// <summary>
        /// Places the new point on the rhumb line between p1 and p2 at the matching fraction of the
        /// time span, and interpolates altitude linearly.
        /// </summary>
        private static Position GeoPoint(Position p1, Position p2, DateTime dt1, DateTime dt2, DateTime dt_new)
        {
            GeoPoint pos1 = new GeoPoint(p1.Latitude, p1.Longitude);
            GeoPoint pos2 = new GeoPoint(p2.Latitude, p2.Longitude);

            GeoPoint destination;

            // Points closer than 1e-8 in both coordinates are taken as the same place, so no
            // bearing between them is computed.
            if (Math.Abs(pos1.Latitude - pos2.Latitude) < 0.00000001 && Math.Abs(pos1.Longitude - pos2.Longitude) < 0.00000001)
            {
                destination = pos1;
            }
            else
            {
                // Distance measured back from pos2: the share of the rhumb distance left after
                // dt_new. For dt1=0, dt2=10 and dt_new=4 that is 0.6 of the distance, giving a
                // point 40% of the way from pos1.
                double distance = Math.Abs(((double)(dt2.Ticks - dt_new.Ticks) / (dt2.Ticks - dt1.Ticks)) * (GeoTools.GetRhumbDistance(pos2, pos1)));
                // Before dt2 the move from pos2 heads toward pos1; at or after dt2 it heads away
                // from pos1 along the same line.
                double bearing = dt_new.Ticks < dt2.Ticks ? GeoTools.GetRhumbBearing(pos2, pos1) : GeoTools.GetRhumbBearing(pos1, pos2);

                destination = GeoTools.GetRhumbDestination(pos2, bearing, distance);
            }

            double alt = Proportion(dt1.Ticks, dt2.Ticks, dt_new.Ticks, p1.Altitude, p2.Altitude);
            double lat = destination.Latitude;
            double lon = destination.Longitude;

            return new Position() { Altitude = alt, Latitude = lat, Longitude = lon };
        }

        /// <summary>
        /// Linear interpolation at xnew through (x1, y1) and (x2, y2), equal to y1 + (y2 - y1)(xnew
        /// - x1)/(x2 - x1). With x1=0, x2=10, xnew=4, y1=100 and y2=200: 100 - (100 * -4)/10 = 140.
        /// </summary>
        private static double Proportion(long x1, long x2, long xnew, double y1, double y2)
        {
            return y1 - (((y2 - y1) * (x1 - xnew)) / (x2 - x1));
        }
    }

    public class PointsReduction
    {
        //Douglas-Peucker angleBearing algorithms is used
        public static Position[] DouglasPeuckerAngleDist(Position[] pointList, double epsilon, AlgType type)
        {
            // Used as a queue of index pairs: each segment is two entries, start then end, taken
            // from the front.
            List<int> stack = new List<int>();

            int startIndex = 0;
            int endIndex = pointList.Length - 1;
            // Segment endpoints are never marked, since splits only mark interiors, so the first
            // and last points are always kept.
            bool[] toRemove = new bool[pointList.Length]; 

            stack.Add(startIndex);
            stack.Add(endIndex);

            while (stack.Any())
            {
                startIndex = stack[0];
                endIndex = stack[1];
               
                stack.RemoveRange(0, 2);
               
                double dmax = 0;
                // If no distance exceeds zero, index stays at startIndex + 1, which equals
                // endIndex for a segment with no interior points.
                int index = startIndex + 1;

                for (int i = startIndex + 1; i < endIndex; i++)
                {
                    double d = 0;

                    switch (type)
                    {
                        case AlgType.Geographical:
                            d = PerpendicularDistanceAnglesBottomGeo(pointList[i], pointList[startIndex], pointList[endIndex]);
                            break;
                        case AlgType.Linear:
                            d = PerpendicularDistanceLinear(pointList[i], pointList[startIndex], pointList[endIndex] );
                            break;
                        default:
                            d = 0;
                            break;
                    }
                    if (d > dmax)
                    {
                        index = i;
                        dmax = d;
                    }
                }

                // index < endIndex keeps a segment with no interior points from being re-queued as
                // itself, which would repeat forever when epsilon is zero or less.
                if (dmax >= epsilon && index < endIndex)
                {
                    // The farthest point ends one sub-segment and starts the other, so it is kept.
                    stack.Add(startIndex);
                    stack.Add(index);

                    stack.Add(index);
                    stack.Add(endIndex);
                }
                else
                {
                    // Every interior point lies within epsilon of this segment, so all of them are
                    // dropped.
                    for (int i = startIndex + 1; i < endIndex; i++)
                    {
                        toRemove[i] = true;
                    }
                }
            }

            List<Position> result = new List<Position>();

            for (int i = 0; i < pointList.Length; i++)
            {
                if (!toRemove[i])
                {
                    result.Add(pointList[i]);
                }
            }
                
             return result.ToArray();
        }

        /// <summary>
        /// Distance of p from the rhumb line through line1 and line2, found as a triangle height
        /// from the two base angles, or the distance to an endpoint when p falls outside the
        /// segment.
        /// </summary>
        private static double PerpendicularDistanceAnglesBottomGeo(Position p, Position line1, Position line2)
        {
            GeoPoint p_o = new GeoPoint() { Latitude = p.Latitude, Longitude = p.Longitude };
            GeoPoint pLine1 = new GeoPoint() { Latitude = line1.Latitude, Longitude = line1.Longitude };
            GeoPoint pLine2 = new GeoPoint() { Latitude = line2.Latitude, Longitude = line2.Longitude };

            double distanceToOpposite = Math.Abs(GeoTools.GetRhumbDistance(pLine1, pLine2));
            
            double bearingPLineP1 = GeoTools.GetRhumbBearing(pLine1, pLine2);
            double bearingP1P = GeoTools.GetRhumbBearing(pLine1, p_o);
            // Angle at line1 between the directions to line2 and to p, folded into 0 to 180
            // degrees; bearings 350 and 10 give 340, which becomes 20.
            double bearingPLine1 = Math.Abs(bearingPLineP1 - bearingP1P);
            bearingPLine1 = bearingPLine1 > 180.0 ? (360.0 - bearingPLine1) : bearingPLine1;

            //Extra Parameters
            double bearingPLineP2 = GeoTools.GetRhumbBearing(pLine2, pLine1);
            double bearingP2P = GeoTools.GetRhumbBearing(pLine2, p_o);
            double bearingPLine2 = Math.Abs(bearingPLineP2 - bearingP2P);
            bearingPLine2 = bearingPLine2 > 180.0 ? (360.0 - bearingPLine2) : bearingPLine2;

            // An angle of 90 degrees or more at an endpoint puts p beyond that end, so the
            // distance to that endpoint is used; if both qualify, the nearer is returned.
            if (bearingPLine1 >= 90.0 && bearingPLine2 >= 90.0)
            {
                if (Math.Abs(GeoTools.GetRhumbDistance(pLine1, p_o)) < Math.Abs(GeoTools.GetRhumbDistance(pLine2, p_o)))
                {
                    return Math.Abs(GeoTools.GetRhumbDistance(pLine1, p_o));
                }
                else
                {
                    return Math.Abs(GeoTools.GetRhumbDistance(pLine2, p_o));
                }
            }
            else if (bearingPLine1 >= 90.0)
            {
                return Math.Abs(GeoTools.GetRhumbDistance(pLine1, p_o));
            } 
            else if (bearingPLine2 >= 90.0)
            {
                return Math.Abs(GeoTools.GetRhumbDistance(pLine2, p_o));
            }

            bearingPLine2 = bearingPLine2 * (Math.PI / 180.0);
            bearingPLine1 = bearingPLine1 * (Math.PI / 180.0);

            // Height over base c with base angles A and B: from h = x tan A and h = (c - x) tan B,
            // h = c tan A / (1 + tan A / tan B). With A = B = 45 degrees and c = 10, h = 10 * 1 /
            // 2 = 5.
            double distanceFromLine = distanceToOpposite * (Math.Tan(bearingPLine1) / (1 + Math.Tan(bearingPLine1) / Math.Tan(bearingPLine2)));

            return distanceFromLine;
        }

        /// <summary>
        /// Height of the triangle p, line1, line2 over the base line1-line2 by Heron's formula, or
        /// an endpoint distance when p is collinear with them and outside the segment.
        /// </summary>
        private static double PerpendicularDistanceLinear(Position p, Position line1, Position line2)
        {
            double a = PointDistLin(p, line1);
            double b = PointDistLin(p, line2);
            double c = PointDistLin(line1, line2);

            // With c = 0 one of these two tests always passes, so the division by c below is not
            // reached.
            if (a >= b + c)
                return b;

            if ( b >= a + c)
                return a;

            double s = (a + b + c) / 2;

            // Area from Heron's formula, then height = 2 * area / c. For a=3, b=4, c=5: s=6,
            // area=sqrt(6*3*2*1)=6, height=12/5=2.4.
            double dist = Math.Sqrt((s - a) * (s - b) * (s - c) * s) * 2 / c;
            return dist;
        }

        private static double PointDistLin(Position p1, Position p2)
        {
            // Euclidean distance treating latitude, longitude and altitude as three unscaled axes.
            return Math.Sqrt(Math.Pow(p1.Latitude - p2.Latitude, 2) + Math.Pow(p1.Longitude - p2.Longitude, 2) + Math.Pow(p1.Altitude - p2.Altitude, 2));
        }
    }
    
    /// <summary>
    /// Chooses straight-line formulas on raw coordinates (Linear) or rhumb-line geometry via
    /// GeoTools (Geographical).
    /// </summary>
    public enum AlgType
    {
        Linear,
        Geographical
    }
}
