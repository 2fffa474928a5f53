namespace Telvovik.Plugin.ObservationReductionApproximation.Geometrix
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// These are spherical-earth helpers with sm_a as the radius. Distances are in metres, and
    /// angles are in degrees unless a method says radians.
    /// </summary>
    public class GeoTools
    {
        #region private attributes

        /// <summary>
        /// The sm_a axis
        /// </summary>
        private const double sm_a = 6378137.0;

        /// <summary>
        /// The sm_b axis
        /// </summary>
        private const double sm_b = 6356752.3140;

        #endregion

        #region public methods

        /// <summary>
        /// Converts the deg to rad.
        /// </summary>
        /// <param name="deg">The deg.</param>
        /// <returns></returns>
        public static double DegToRad(double deg)
        {
            return deg / 180.0 * System.Math.PI; 
        }

        /// <summary>
        /// Rads to deg.
        /// </summary>
        /// <param name="rad">The rad.</param>
        /// <returns></returns>
        public static double RadToDeg(double rad)
        {
            return rad / System.Math.PI * 180.0;
        }

        /// <summary>
        /// Rotates from the specified starting angle to the specified degree angle by the difference.
        /// </summary>
        /// <param name="start">The starting angle.</param>
        /// <param name="angle">The difference in angles.</param>
        /// <returns></returns>
        public static double Rotate(double start, double angle)
        {
            // Only one wrap is applied, so the result lies in [-180, 180) only while start + angle
            // lies in [-540, 540). For example, 170 + 20 gives -170.
            double bearing = start + angle;
            if (bearing >= 180)
                bearing -= 360;
            else if (bearing < -180)
                bearing += 360;

            return bearing;
        }

        /// <summary>
        /// Gets the rhumb line distance between start and end in meters.
        /// </summary>
        /// <param name="start">The start point</param>
        /// <param name="end">The end point</param>
        /// <returns></returns>
        public static double GetRhumbDistance(GeoPoint start, GeoPoint end)
        {
            double dLat = DegToRad(end.Latitude - start.Latitude); //Difference latitude in radians
            double dLng = DegToRad(end.Longitude - start.Longitude); //Difference longitude in radians

            double lat1 = DegToRad(start.Latitude);
            double lat2 = DegToRad(end.Latitude);

            // dPhi is the Mercator-stretched latitude difference; a rhumb line is straight in that
            // projection.
            double dPhi = System.Math.Log(System.Math.Tan(lat2 / 2.0 + System.Math.PI / 4.0) / System.Math.Tan(lat1 / 2.0 + System.Math.PI / 4.0));
            double q = (System.Math.Abs(dLat) > 1E-10) ? dLat / dPhi : System.Math.Cos(lat1); // E-W line gives dPhi=0

            // if dLon over 180 take shorter rhumb line across the anti-meridian:
            if (System.Math.Abs(dLng) > System.Math.PI)
            {
                // A gap of 350 degrees east becomes 10 degrees west, so the shorter way is
                // measured.
                dLng = (dLng > 0) ? -(2 * System.Math.PI - dLng) : (2 * System.Math.PI + dLng);
            }

            // This is flat Pythagoras scaled by sm_a. One degree of latitude along a meridian
            // gives about 111.3 km.
            double dist = System.Math.Sqrt(dLat * dLat + q * q * dLng * dLng) * sm_a;

            return dist;
        }

        /// <summary>
        /// Gets the rhumb line bearing of the original destination.
        /// Since we are traveling a rhumb line we will be offset from the original destination line.
        /// Returns the bearing from start to end.
        /// </summary>
        /// <param name="start">The starting point.</param>
        /// <param name="end">The end point.</param>
        /// <returns></returns>
        public static double GetRhumbBearing(GeoPoint start, GeoPoint end)
        {
            double dLat = DegToRad(end.Latitude - start.Latitude); //Difference latitude in radians
            double dLon = DegToRad(end.Longitude - start.Longitude); //Difference longitude in radians

            double lat1 = DegToRad(start.Latitude);
            double lat2 = DegToRad(end.Latitude);

            double dPhi = System.Math.Log(System.Math.Tan(lat2 / 2.0 + System.Math.PI / 4.0) / System.Math.Tan(lat1 / 2.0 + System.Math.PI / 4.0));

            // if dLon over 180 take shorter rhumb line across the anti-meridian:
            if (System.Math.Abs(dLon) > System.Math.PI)
            {
                dLon = dLon > 0.0 ? -(2.0 * System.Math.PI - dLon) : (2.0 * System.Math.PI + dLon);
            }
            // The result is in degrees in (-180, 180], measured from north. Due east gives 90 and
            // due west gives -90.
            var brng = RadToDeg(System.Math.Atan2(dLon, dPhi));

            return brng;
        }

        /// <summary>
        /// Bearing is in degrees from north and distance in metres along a rhumb line; this is the
        /// inverse of the two methods above.
        /// </summary>
        public static GeoPoint GetRhumbDestination(GeoPoint start, double bearing, double distance)
        {
            double dist = distance / sm_a; /////////// angular distance covered on earth's surface
            double brng = DegToRad(bearing);

            double lat1 = DegToRad(start.Latitude);
            double lon1 = DegToRad(start.Longitude);

            double lat2 = lat1 + (dist * System.Math.Cos(brng));
            // A path over a pole is reflected back, so 95 degrees north becomes 85.
            while (System.Math.Abs(lat2) > (System.Math.PI / 2))
            {
                lat2 = lat2 > 0 ? System.Math.PI - lat2 : (-System.Math.PI) - lat2;
            }

            double dPhi = System.Math.Log(System.Math.Tan(lat2 / 2.0 + System.Math.PI / 4.0) / System.Math.Tan(lat1 / 2.0 + System.Math.PI / 4.0));
            double q = (System.Math.Abs(lat2 - lat1) > 1E-10) ? (lat2 - lat1) / dPhi : System.Math.Cos(lat1); // E-W line gives dPhi=0
            double dLon = (dist * System.Math.Sin(brng)) / q;
            // check for going past the pole, normalise latitude if so
            if (System.Math.Abs(lat2) > (System.Math.PI / 2))
            {
                lat2 = (lat2) > 0 ? System.Math.PI - lat2 : (-System.Math.PI) - lat2;
            }
            // Adding 3π keeps the dividend positive for any longitude above -3π, so the result
            // lies in [-π, π). For example, 190 degrees east comes out as -170.
            double lon2 = ((lon1 + dLon + 3 * System.Math.PI) % (2 * System.Math.PI)) - System.Math.PI;

            GeoPoint newPoint = new GeoPoint(RadToDeg(lat2), RadToDeg(lon2));

            return newPoint;
        }

        /// <summary>
        /// This builds the semi-axes of an ellipse with foci p1 and p2: a is half the total travel
        /// length, b half of sqrt(a² - distance²). Knots times 1852 give metres per hour, travel is
        /// capped at MaxFactor times the point distance, and Increase adds a margin at both ends.
        /// Example: points 1000 m apart, 10 knots each, 6 minutes, SpeedIncrease 1, MaxFactor 2 and
        /// Increase 0 give 1852 m, so a = 926 and b ≈ 779.
        /// </summary>
        public static void ComputeAxis(GeoPoint p1, DateTime t1, double Speed1, GeoPoint p2, DateTime t2, double Speed2, double SpeedIncrease, double MaxFactor, double Increase, out double a, out double b)
        {
            // Get distance between the two points
            double distanceBetweenPoints = GeoTools.GetRhumbDistance(p1, p2);

            // Calculate max distance that can be traveled by boat according to speeds in knots
            double distanceInMeters = (1852.0 * SpeedIncrease * (Speed1 + Speed2) / (2.0) * (t2.Subtract(t1).TotalHours));
            if (distanceInMeters > distanceBetweenPoints * MaxFactor)
                distanceInMeters = distanceBetweenPoints * MaxFactor;

            if (distanceBetweenPoints > distanceInMeters)
                a = distanceBetweenPoints * SpeedIncrease;
            else a = distanceInMeters;

            a += Increase * 2.0;
            // b is a real number only while a is at least the point distance.
            b = System.Math.Sqrt(a * a - distanceBetweenPoints * distanceBetweenPoints);

            a = a / 2.0;
            b = b / 2.0;           
        }

        /// <summary>
        /// Check if a center and radius are legit and not around the pole, the circle must stay within 85 degrees latitude
        /// </summary>
        /// <param name="center">The center.</param>
        /// <param name="radius">The radius.</param>
        /// <returns></returns>
        public static bool IsCircleValid(GeoPoint center, double radius)
        {
            // The south side is checked only after the north side has passed.
            var isValid = true;
            // Get rhumb destination going north 
            var northPoint = GetRhumbDestination(center, 0, radius);

            // Check if valid number
            if (!northPoint.IsValid || northPoint.Latitude > 85.0)
            {
                isValid = false;
            }
            else
            {
                // Get rhumb destination going south                
                var southPoint = GetRhumbDestination(center, 180, radius);
                if (!southPoint.IsValid || southPoint.Latitude < -85.0)
                    isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Generates the a list of geo points representing the projected lines of a circle with the specified center and radius.
        /// </summary>
        /// <param name="center">The center of the circle.</param>
        /// <param name="radius">The radius of the circle in meters.</param>
        /// <param name="noOfPointsToGenerate">The number of points to generate.</param>
        /// <returns></returns>
        public static List<GeoPoint> GenerateCircle(GeoPoint center, double radius, int noOfPointsToGenerate)
        {
            List<GeoPoint> ret = new List<GeoPoint>();
            // Destinations that are not valid numbers are dropped, so the list can be shorter than
            // requested.
            double angleStep = 360.0 / noOfPointsToGenerate;
            double angle = 0;
            while (angle < 360)
            {
                var geoData = GetRhumbDestination(center, angle, radius);
                if (geoData.IsValid)
                {
                    ret.Add(geoData);
                }
                angle += angleStep;
            }
            return ret;
        }

        /// <summary>
        /// Gets the angular great circle distance between two points in radians.
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        private static double GetDistanceAsRadians(GeoPoint point1, GeoPoint point2)
        {
            double lat1 = DegToRad(point1.Latitude);
            double lon1 = DegToRad(point1.Longitude);
            double lat2 = DegToRad(point2.Latitude);
            double lon2 = DegToRad(point2.Longitude);

            // This is the haversine form, which stays accurate for short distances.
            return 2 * Math.Asin(Math.Sqrt(Math.Pow((Math.Sin((lat1 - lat2) / 2)), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow((Math.Sin((lon1 - lon2) / 2)), 2)));
        }

        /// <summary>
        /// This is an implementation of the great circle navigation formula. The calculated
        /// polylines will wrap around the planet, though their bounding boxes will not.
        /// </summary>
        /// <param name="point1">The starting point</param>
        /// <param name="point2">The end point</param>
        /// <param name="isincludeextremepoints">if set to <c>true</c> [isincludeextremepoints].</param>
        public static List<GeoPoint> GenerateGreatCircle(GeoPoint p1, GeoPoint p2, bool isIncludeExtremePoints = false)
        {
            double distanceInMeters = GetGreatCircleDistance(p1, p2);
            // steps is the share of the route covered by 50 nautical miles (50 × 1852 m). A 200 km
            // route gives 0.463, so points fall at 0.463 and 0.926 of the way. Routes up to 92.6
            // km get no intermediate points.
            double steps = 92600.0 / distanceInMeters; // one step per 50 nautical miles

            double d = GetDistanceAsRadians(p1, p2);
            double lat1 = DegToRad(p1.Latitude);
            double lon1 = DegToRad(p1.Longitude);
            double lat2 = DegToRad(p2.Latitude);
            double lon2 = DegToRad(p2.Longitude);

            List<GeoPoint> points = new List<GeoPoint>();
            if (isIncludeExtremePoints)
                points.Add(p1);

            // intermediate points
            double f = steps;

            // The loop never produces f = 0 or f = 1; the endpoints are added only through
            // isIncludeExtremePoints.
            while (f < 1)
            {
                double A = Math.Sin((1.0 - f) * d) / Math.Sin(d);
                double B = Math.Sin(f * d) / Math.Sin(d);
                double x = A * Math.Cos(lat1) * Math.Cos(lon1) + B * Math.Cos(lat2) * Math.Cos(lon2);
                double y = A * Math.Cos(lat1) * Math.Sin(lon1) + B * Math.Cos(lat2) * Math.Sin(lon2);
                double lat = Math.Atan2(A * Math.Sin(lat1) + B * Math.Sin(lat2), Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2)));
                double lon = Math.Atan2(y, x);

                points.Add(new GeoPoint(RadToDeg(lat), RadToDeg(lon)));

                f = f + steps;
            }

            if (isIncludeExtremePoints)
                points.Add(p2);

            return points;
        }

        /// <summary>
        /// Generates the rhumbline.
        /// </summary>
        /// <param name="startPoint">The point1.</param>
        /// <param name="endPoint">The point2.</param>
        /// <param name="isIncludeExtremePoints">if set to <c>true</c> [isincludeextremepoints].</param>
        /// <param name="maxDistanceInMeters">The max distance.</param>
        public static List<GeoPoint> GenerateRhumbline(GeoPoint startPoint, GeoPoint endPoint, bool isIncludeExtremePoints = false, double maxDistanceInMeters = 92600.0)
        {
            double rhumbDistanceInMeters = GetRhumbDistance(startPoint, endPoint);

            // Short routes always return both endpoints, whatever isIncludeExtremePoints says.
            if (rhumbDistanceInMeters <= maxDistanceInMeters)
            {
                var retList = new List<GeoPoint>();
                retList.Add(startPoint);
                retList.Add(endPoint);
                return retList;
            }

            // For 200 km at the default step, capacity is ceil(2.16) + 1 = 4: intermediate points
            // at 92.6 and 185.2 km plus the two ends.
            List<GeoPoint> ret = new List<GeoPoint>((int)(Math.Ceiling(rhumbDistanceInMeters / maxDistanceInMeters) + 1));
            if (isIncludeExtremePoints)
                ret.Add(startPoint);

            double currentDistance = maxDistanceInMeters;
            double bearing = GetRhumbBearing(startPoint, endPoint);
            while (currentDistance < rhumbDistanceInMeters)
            {
                ret.Add(GetRhumbDestination(startPoint, bearing, currentDistance));
                currentDistance += maxDistanceInMeters;
            }
            if (isIncludeExtremePoints)
                ret.Add(endPoint);

            return ret;
        }

        /// <summary>
        /// Generates the ellipse on the map with the supplied center point and axis' in meters.
        /// </summary>
        /// <param name="p1">The starting point</param>
        /// <param name="p2">The end point</param>
        /// <param name="a">The horizontal axis in meters</param>
        /// <param name="b">The vertical axis in meters</param>
        /// <param name="NoOfPointsToGenerate">Number of points to generate</param>
        public static List<GeoPoint> GenerateEllipse(GeoPoint p1, GeoPoint p2, double a, double b, int NoOfPointsToGenerate)
        {
            List<GeoPoint> points = new List<GeoPoint>();

            double d = GetRhumbDistance(p1, p2);
            double o = DegToRad(GetRhumbBearing(p1, p2));

            // The center is the rhumb midpoint. Axis a lies along the p1 to p2 bearing and b
            // across it.
            GeoPoint center = GetRhumbDestination(p1, GetRhumbBearing(p1, p2), d / 2.0);

            for (int i = 0; i < NoOfPointsToGenerate; i++)
            {
                double X;
                double Y;

                double ex = i * System.Math.PI * 2.0 / NoOfPointsToGenerate;
                X = a * System.Math.Cos(ex) * System.Math.Cos(o) - b * System.Math.Sin(ex) * System.Math.Sin(o);
                Y = a * System.Math.Cos(ex) * System.Math.Sin(o) + b * System.Math.Sin(ex) * System.Math.Cos(o);

                // X is the north component and Y the east one, so Atan2(Y, X) is a bearing from
                // north, as in GetRhumbBearing.
                points.Add(GetRhumbDestination(center, RadToDeg(System.Math.Atan2(Y, X)), System.Math.Sqrt(X * X + Y * Y)));
            }

            return points;
        }

        /// <summary>
        /// Gets the great circle distance between start and end in meters.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <returns></returns>
        public static double GetGreatCircleDistance(GeoPoint start, GeoPoint end)
        {
            double lat1 = DegToRad(start.Latitude);
            double lon1 = DegToRad(start.Longitude);
            double lat2 = DegToRad(end.Latitude);
            double lon2 = DegToRad(end.Longitude);

            // This is the spherical law of cosines, with sm_a as the radius.
            return Math.Acos(Math.Sin(lat1) * Math.Sin(lat2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Cos(lon1 - lon2)) * sm_a;
        }

        /// <summary>
        /// Gets the great circle bearing.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <returns></returns>
        public static double GetGreatCircleBearing(GeoPoint start, GeoPoint end)
        {
            double lat1 = DegToRad(start.Latitude);
            double lon1 = DegToRad(start.Longitude);
            double lat2 = DegToRad(end.Latitude);
            double lon2 = DegToRad(end.Longitude);

            // The result is in radians in [0, 2π], unlike the rhumb bearing, which is in degrees.
            double arg = Math.Atan2(Math.Sin(lon2 - lon1) * Math.Cos(lat2), Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(lon1 - lon2));

            while (arg < 0)
                arg = arg + 2 * System.Math.PI;
            while (arg > 2 * System.Math.PI)
                arg = arg - 2 * System.Math.PI;

            return arg;
        }

        /// <summary>
        /// Gets the line to point distance.
        /// </summary>
        public static double GetLineToPointDistance(GeoPoint A, GeoPoint B, GeoPoint C)
        {
            // Convert to radians since our formula expects it in this format
            double aLon = DegToRad(A.Longitude);
            double aLat = DegToRad(A.Latitude);
            double bLon = DegToRad(B.Longitude);
            double bLat = DegToRad(B.Latitude);
            double cLon = DegToRad(C.Longitude);
            double cLat = DegToRad(C.Latitude);

            // C is projected onto segment AB, treating longitude and latitude in radians as flat
            // coordinates, and r is the foot point's fraction along AB. A (0,0), B (0,2) and C
            // (1,1) as latitude, longitude give r = 0.5 and the foot at (0,1).
            double dLength = Math.Sqrt((bLon - aLon) * (bLon - aLon) + (bLat - aLat) * (bLat - aLat));
            double r = ((cLon - aLon) * (bLon - aLon) + (cLat - aLat) * (bLat - aLat)) / (dLength * dLength);

            double retLon = aLon + r * (bLon - aLon);
            double retLat = aLat + r * (bLat - aLat);

            if (r >= 0 && r <= 1)
                return GeoTools.GetRhumbDistance(C, new GeoPoint(RadToDeg(retLat), RadToDeg(retLon)));

            // A foot outside the segment returns double.MaxValue, and so does A equal to B, which
            // makes r NaN.
            return double.MaxValue;
        }

        /// <summary>
        /// Distances the lon.
        /// </summary>
        /// <param name="longitudeFrom">The longitude from.</param>
        /// <param name="longitudeTo">The longitude to.</param>
        /// <returns></returns>
        public static double GeoLonDistance(double longitudeFrom, double longitudeTo)
        {
            longitudeFrom = MapLongitudeTo180_180(longitudeFrom);
            longitudeTo = MapLongitudeTo180_180(longitudeTo);

            // This is the eastward gap in degrees, in [0, 360). From 170 to -170 gives 20; from
            // -170 to 170 gives 340.
            return longitudeFrom <= longitudeTo ? longitudeTo - longitudeFrom : 360.0 - longitudeFrom + longitudeTo;
        }


        /// <summary>
        /// converts a longitude [-180;180] to [0;360]
        /// </summary>
        /// <param name="longitude"></param>
        /// <returns></returns>
        public static double MapLongitudeTo0_360(double longitude)
        {
            // (int) truncates toward zero, so negative inputs need one more turn: -10 gives 350,
            // and 370 gives 10.
            return longitude - (360 * ((int)(longitude / 360.0) - (longitude < 0 ? 1 : 0)));
        }

        /// <summary>
        /// converts a longitude [0;360] to [-180;180]
        /// </summary>
        /// <param name="longitude"></param>
        /// <returns></returns>
        public static double MapLongitudeTo180_180(double longitude)
        {
            double retlongitude = MapLongitudeTo0_360(longitude);
            // 180 itself stays 180, while 190 becomes -170.
            if (180.0 < retlongitude)
                retlongitude -= 360.0;
            return retlongitude;
        }

        #endregion
    }
}
