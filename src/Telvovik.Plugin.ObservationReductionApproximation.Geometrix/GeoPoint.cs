namespace Telvovik.Plugin.ObservationReductionApproximation.Geometrix
{
    using System;

    /// <summary>
    /// Class GeoPoint.
    /// Represents point with Longitude and Latitude
    /// </summary>
    public class GeoPoint
    {
        #region private attributes

        /// <summary>
        /// The _latitude
        /// attribute to show Latitude of a point
        /// </summary>
        private double _latitude;

        /// <summary>
        /// The _longitude
        /// attribute to show Longitude of a point
        /// </summary>
        private double _longitude;

        #endregion

        #region public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GeoPoint" /> class.
        /// make class instance
        /// </summary>
        public GeoPoint()
        {
            // A new point sits at 0, 0, which IsValid still accepts.
            this._latitude = 0;
            this._longitude = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GeoPoint" /> class.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        public GeoPoint(double latitude, double longitude)
        {
            this.Longitude = longitude;
            this.Latitude = latitude;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        /// <value>
        /// The longitude.
        /// </value>
        /// get and set longitude
        public double Longitude
        {
            get{ return _longitude; }
            set{ _longitude = value; }
        }

        /// <summary>
        /// Gets or sets the latitude.
        /// </summary>
        /// <value>
        /// The latitude.
        /// </value>
        public double Latitude
        {
            get{ return _latitude; }
            set{ _latitude = value; }
        }

        /// <summary>
        /// Gets the latitude string.
        /// </summary>
        /// <value>
        /// returns the Latitude
        /// </value>
        public string LatitudeString
        {
            get { return FormatLatitude(_latitude); }
        }

        /// <summary>
        /// Gets the longitude string.
        /// </summary>
        /// <value>
        /// returns the Longitude.
        /// </value>
        public string LongitudeString
        {
            get { return FormatLongitude(_longitude); }
        }

        #endregion

        #region public method

        /// <summary>
        /// Formats the latitude.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <returns>
        /// The formatted latitude.
        /// </returns>
        public static string FormatLatitude(double latitude)
        {
            // The hemisphere letter comes from the sign and the numbers from the absolute value,
            // so -0.5 gives "S00° 30.0000'". The decimal separator follows the current culture.
            return (latitude < 0 ? "S" : "N") + string.Format("{0:00}° {1:00.0000}'", Degrees(latitude), Minutes(latitude));
        }

        /// <summary>
        /// Formats the longitude.
        /// </summary>
        /// <param name="longitude">The longitude.</param>
        /// <returns>
        /// The formatted longitude.
        /// </returns>
        public static string FormatLongitude(double longitude)
        {
            // Longitude gets three degree digits because it reaches 180, so 10.5 gives "E010°
            // 30.0000'".
            return (longitude < 0 ? "W" : "E") + string.Format("{0:000}° {1:00.0000}'", Degrees(longitude), Minutes(longitude));
        }

        /// <summary>
        /// Finds the degree.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// returns the value after parsing in int format
        /// </returns>
        public static double Degrees(double value)
        {
            // The cast truncates toward zero, so both 54.75 and -54.75 give 54.
            return (int)System.Math.Abs(value);
        }

        /// <summary>
        /// Finds the minute.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// The minute.
        /// </returns>
        public static double Minutes(double value)
        {
            // Truncating with (int) leaves the fraction with the input's sign, and Math.Abs
            // removes that sign; 54.25 gives 15 minutes.
            double deg = (int)value;
            return System.Math.Abs((value - deg) * 60);
        }

        /// <summary>
        /// Seconds the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The seconds.</returns>
        public static double Seconds(double value)
        {
            // For 54.2525 this is 15.15 minutes and so 9 seconds, up to floating-point rounding.
            double deg = (int)value;
            double min = (value - deg) * 60;
            return System.Math.Abs((min - (int)min) * 60);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            get
            {
                // Only NaN and infinity are rejected; coordinates outside the latitude or
                // longitude range still count as valid.
                return !double.IsInfinity(_latitude) && !double.IsNaN(_latitude) && !double.IsInfinity(_longitude) && !double.IsNaN(_longitude);
            }
        }

        #endregion
    }
}
