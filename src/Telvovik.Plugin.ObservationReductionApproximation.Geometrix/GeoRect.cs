namespace Telvovik.Plugin.ObservationReductionApproximation.Geometrix
{
    public class GeoRect
    {
        #region private attributes

        private GeoPoint _southWest;
        private GeoPoint _northEast;

        #endregion

        #region public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GeoRect" /> class.
        /// </summary>
        public GeoRect()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GeoRect" /> class.
        /// </summary>
        /// <param name="southWest">The south west.</param>
        /// <param name="northEast">The north east.</param>
        public GeoRect(GeoPoint southWest, GeoPoint northEast)
        {
            _southWest = southWest;
            _northEast = northEast;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GeoRect" /> class.
        /// </summary>
        /// <param name="south">The south.</param>
        /// <param name="west">The west.</param>
        /// <param name="north">The north.</param>
        /// <param name="east">The east.</param>
        public GeoRect(double south, double west, double north, double east)
        {
            _southWest = new GeoPoint(south, west);
            _northEast = new GeoPoint(north, east);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Plain difference of longitudes with no wrap at ±180, so this assumes SouthWest lies west
        /// of NorthEast; west 170 and east -170 give -340.
        /// </summary>
        public double Width()
        {
            return NorthEast.Longitude - SouthWest.Longitude;
        }

        /// <summary>
        /// Same ordering rule for latitudes; south 10 and north 25 give 15.
        /// </summary>
        public double Height()
        {
            return NorthEast.Latitude - SouthWest.Latitude;
        }

        #endregion

        #region public properties


        /// <summary>
        /// Gets or sets the south west.
        /// </summary>
        /// <value>
        ///  GeoPoint assign south west value 
        /// </value>
        public GeoPoint SouthWest
        {
            get { return this._southWest; }
            set { _southWest = value; }
        }

        /// <summary>
        /// Gets or sets the north east.
        /// </summary>
        /// <value>
        ///  GeoPoint assign north east value 
        /// </value>
        public GeoPoint NorthEast
        {
            get { return this._northEast; }
            set { _northEast = value; }
        }

        /// <summary>
        /// Gets the center.
        /// </summary>
        /// <value>
        ///  GeoPoint assign south west value and add half of total width with it
        ///   and calculate new height as per SouthWest and NorthEast  
        /// </value>
        public GeoPoint Center
        {
            // Midpoint on each axis is SouthWest plus half the span; south 10 and north 20 give
            // latitude 15. Like Width, this does not handle wrap at ±180.
            get
            {
                double centerLongitude = SouthWest.Longitude + (NorthEast.Longitude - SouthWest.Longitude) / 2;
                return new GeoPoint(SouthWest.Latitude + (NorthEast.Latitude - SouthWest.Latitude) / 2, centerLongitude);
            }
        }

       
        /// <summary>
        /// Gets whether this rectangle contains a coordinate.
        /// </summary>
        /// <param name="point">
        /// The point to check. If the point is contained withing this rectangle it Returns:
        /// 1) false if the point is on the left side of the south west. 
        /// 2) false if the point is lower than the south west point
        /// 3) false if the point is higher than the north east point
        /// 4) false if the point is on the right side of the north east point
        /// Otherwise: true
        /// </param>
        public bool ContainsPoint(GeoPoint point)
        {
            // All four comparisons are strict, so a point lying exactly on an edge or corner
            // counts as contained.
            if (point.Latitude > _northEast.Latitude)
                return false;

            if (point.Latitude < _southWest.Latitude)
                return false;

            if (point.Longitude < _southWest.Longitude)
                return false;

            if (point.Longitude > _northEast.Longitude)
                return false;

           
            return true;
        }

        /// <summary>
        /// Gets whether this rectangle intersects another rectangle.
        /// </summary>
        /// <param name="rect"></param>
        public bool Intersect(GeoRect rect)
        {
            // Each check rejects only when the other rectangle lies wholly beyond one side, so
            // rectangles whose edges merely touch count as intersecting. Swapping the two
            // rectangles gives the same answer.
            if (rect.SouthWest.Latitude > this.NorthEast.Latitude)
                return false;

            if (rect.NorthEast.Latitude < this.SouthWest.Latitude)
                return false;

            if (rect.NorthEast.Longitude < this.SouthWest.Longitude)
                return false;

            if (rect.SouthWest.Longitude > this.NorthEast.Longitude)
                return false;

            return true;
        }

        #endregion
    }
}
