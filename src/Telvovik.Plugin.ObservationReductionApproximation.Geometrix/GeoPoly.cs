namespace Telvovik.Plugin.ObservationReductionApproximation.Geometrix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class GeoPoly
    {

        /// <summary>
        /// This field is public and mutable, and BoundingBox is recomputed from it on every read,
        /// so changes show at once.
        /// </summary>
        public List<GeoPoint> Vertexes;


        #region public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GeoPoly" /> class.
        /// </summary>

        public GeoPoly()
        {
            Vertexes = new List<GeoPoint>();
        }

        public GeoPoly(GeoPoint[] vertexes)
        {
            Vertexes = new List<GeoPoint>(vertexes);
        }

        #endregion

        #region public properties

        public GeoRect BoundingBox
        {
            get
            {
                // Calculate bounding box
                double minLon = double.MaxValue;
                double maxLon = double.MinValue;
                double maxLat = double.MinValue;
                double minLat = double.MaxValue;

                // With no vertexes this loop never runs and the rectangle stays inverted, its
                // minimum at MaxValue and its maximum at MinValue.
                foreach (GeoPoint point in Vertexes)
                {
                    if (point.Longitude < minLon)
                        minLon = point.Longitude;
                    if (point.Longitude > maxLon)
                        maxLon = point.Longitude;
                    if (point.Latitude < minLat)
                        minLat = point.Latitude;
                    if (point.Latitude > maxLat)
                        maxLat = point.Latitude;
                }

                return new GeoRect(minLat, minLon, maxLat, maxLon);
            }
        }

        /// <summary>
        /// Gets whether a point is inside a polygon 
        /// </summary>
        /// <param name="point"></param>
        public bool PointIsInside(GeoPoint point)
        {

            /* Algorithm explanation
             *   Consider the dot product and cross product of two vectors. 
             *   The dot product of two vectors is positive if they point in the same 
             *   direction, negative if they point in opposite directions.
             *   
             *   The cross product is similar; the cross product of two vectors has a 
             *   magnitude that's the product of their lengths if their components  
             *   along each dimension are positive, but it's negative if one component 
             *   is positive and the other is negative.
             *   
             *   Let your point be Q(x,y); and your polygon be P0(x0,y0);  P1(x1,y1);  P2(x2,y2)  ...
             * (x-x0,y-y0) = QxP0 vector; (x1-x0,y1-y0) = P0xP1 vector.
             *   The cross produce of these two vectors,
             *   (x-x0,y-y0)x(x1-x0,y1-y0) = (x-x0)(y1-y0) - (x1-x0)(y-y0) is zero if your point
             *   is exactly on the line P0P1, positive if it's on one side, and negative if it's
             *   on the other side.
             *   In this way, you can tell whether a point in inside the polygon or not.
             * 
             * */
            if (BoundingBox.ContainsPoint(point))
            {
                // The Select index i is the start vertex of each edge, and p is its end vertex.
                // Latitude serves as x and longitude as y in the cross product.
                List<double> crossVectors = Vertexes
                    .Skip(1)
                    // The closing edge, from the last vertex back to the first, unless the list already repeats the first vertex
                    .Concat(Vertexes.Take(1).Where(first => first.Latitude != Vertexes.Last().Latitude || first.Longitude != Vertexes.Last().Longitude))
                    .Select((p, i) => (point.Latitude - Vertexes[i].Latitude) * (p.Longitude - Vertexes[i].Longitude) - (point.Longitude - Vertexes[i].Longitude) * (p.Latitude - Vertexes[i].Latitude))
                    .ToList();

                // A zero cross product means the point lies on an edge line, it is counted as inside
                if (crossVectors.Any(p => p == 0))
                {
                    return true;
                }

                // The point is inside only if it lies on the same side of every edge
                for (int i = 1; i < crossVectors.Count(); i++)
                {
                    // Zero products were already handled, so only a strict sign change between
                    // neighbouring edges puts the point outside; this matches the inside of a
                    // convex outline.
                    if (crossVectors[i] * crossVectors[i - 1] < 0)
                        return false;
                }
                // All products share one sign, so clockwise and counter-clockwise vertex order
                // give the same answer.
                return true;
            }
            // Outside the bounding box the point is outside, even when it lies on the extended
            // line of an edge.
            return false;
        }

        #endregion



    }
}
