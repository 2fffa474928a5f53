/*
 * Exercises the Geometrix helpers directly: rhumb-line and great-circle measures, circles and
 * ellipses, GeoRect and GeoPoly containment, GeoPoint formatting and longitude wrapping. Expected
 * distances assume a sphere of radius 6378137 m: one equatorial degree is 6378137·π/180 =
 * 111319.49 m, and a quarter meridian is 10018754.17 m. Rhumb bearings come back in degrees,
 * great-circle bearings in radians.
 */
using System;
using System.Globalization;
using System.Linq;
using Telvovik.Plugin.ObservationReductionApproximation.Geometrix;
using Xunit;

public class GeometrixTests
{
    /// <summary>
    /// A double third argument selects xUnit's absolute-tolerance overload, here in degrees;
    /// elsewhere an int argument means decimal places.
    /// </summary>
    static void Near(GeoPoint expected, GeoPoint actual, double degrees = 1e-6)
    {
        Assert.Equal(expected.Latitude, actual.Latitude, degrees);
        Assert.Equal(expected.Longitude, actual.Longitude, degrees);
    }

    [Fact]
    public void Rhumb_line_distance_bearing_destination_and_line()
    {
        GeoPoint start = new GeoPoint(10, 20), end = new GeoPoint(12, 25);
        Assert.Equal(111319.49, GeoTools.GetRhumbDistance(new GeoPoint(0, 0), new GeoPoint(0, 1)), 0.01);
        Assert.Equal(90, GeoTools.GetRhumbBearing(new GeoPoint(0, 0), new GeoPoint(0, 1)), 9);
        Assert.Equal(0, GeoTools.GetRhumbBearing(new GeoPoint(0, 0), new GeoPoint(1, 0)), 9);
        // Round trip: travelling the computed bearing for the computed distance from start must
        // land on end.
        Near(end, GeoTools.GetRhumbDestination(start, GeoTools.GetRhumbBearing(start, end), GeoTools.GetRhumbDistance(start, end)));
        // Heading west one degree from -179.5 crosses the antimeridian, so the result must wrap to
        // +179.5 rather than -180.5.
        Near(new GeoPoint(0, 179.5), GeoTools.GetRhumbDestination(new GeoPoint(0, -179.5), 270, 111319.49));

        // Ten degrees is about 1113 km, so with a 100 km limit the line needs 13 points, ends
        // exactly at longitude 10, and no gap exceeds the limit.
        var line = GeoTools.GenerateRhumbline(new GeoPoint(0, 0), new GeoPoint(0, 10), true, 100000);
        Assert.Equal(13, line.Count);
        Assert.Equal(10, line.Last().Longitude);
        Assert.All(line.Skip(1).Zip(line), s => Assert.InRange(GeoTools.GetRhumbDistance(s.Second, s.First), 1, 100000.001));
        Assert.Equal(2, GeoTools.GenerateRhumbline(new GeoPoint(0, 0), new GeoPoint(0, 0.5), false, 100000).Count);
    }

    [Fact]
    public void Great_circle_distance_bearing_and_points()
    {
        GeoPoint origin = new GeoPoint(0, 0), east = new GeoPoint(0, 10);
        Assert.Equal(10018754.17, GeoTools.GetGreatCircleDistance(origin, new GeoPoint(90, 0)), 0.01);
        Assert.Equal(Math.PI / 2, GeoTools.GetGreatCircleBearing(origin, east), 9);
        Assert.Equal(0, GeoTools.GetGreatCircleBearing(origin, new GeoPoint(10, 0)), 9);

        // Without the flag, only interior points come back, all strictly between the ends and in
        // ascending longitude; with it, the very same start and end instances are added.
        var inner = GeoTools.GenerateGreatCircle(origin, east);
        var all = GeoTools.GenerateGreatCircle(origin, east, true);
        Assert.Equal(12, inner.Count);
        Assert.Equal(inner.Count + 2, all.Count);
        Assert.Same(origin, all[0]);
        Assert.Same(east, all.Last());
        Assert.All(inner, p => Assert.InRange(p.Longitude, 0.01, 9.99));
        Assert.Equal(inner.Select(p => p.Longitude).OrderBy(l => l), inner.Select(p => p.Longitude));
    }

    [Fact]
    public void Circles_and_ellipses()
    {
        Assert.True(GeoTools.IsCircleValid(new GeoPoint(0, 0), 1000));
        Assert.False(GeoTools.IsCircleValid(new GeoPoint(84.9, 0), 100000));

        GeoPoint centre = new GeoPoint(10, 20);
        var circle = GeoTools.GenerateCircle(centre, 5000, 8);
        Assert.Equal(8, circle.Count);
        Assert.All(circle, p => Assert.Equal(5000, GeoTools.GetRhumbDistance(centre, p), 1e-3));

        GeoPoint p1 = new GeoPoint(0, 0), p2 = new GeoPoint(0, 1);
        DateTime t1 = new DateTime(2026, 6, 1, 0, 0, 0);
        // Treats a and b as semi-axes with p1 and p2 as foci: a² − b² must equal c², where c is
        // half their distance, about 55660 m.
        GeoTools.ComputeAxis(p1, t1, 10, p2, t1.AddHours(10), 10, 1.2, 2, 0, out double a, out double b);
        double focus = GeoTools.GetRhumbDistance(p1, p2) / 2;
        Assert.Equal(focus * focus, a * a - b * b, 1e-6 * focus * focus);
        var ellipse = GeoTools.GenerateEllipse(p1, p2, a, b, 12);
        Assert.Equal(12, ellipse.Count);
        Near(new GeoPoint(0, 0.5), new GeoPoint(ellipse.Average(p => p.Latitude), ellipse.Average(p => p.Longitude)));
    }

    [Fact]
    public void Rectangles_and_polygons()
    {
        // Arguments run south, west, north, east: only latitudes 0–10 and longitudes 0–20 fit a
        // centre of (5, 10), a width of 20 and a height of 10.
        GeoRect rect = new GeoRect(0, 0, 10, 20);
        Assert.True(rect.ContainsPoint(new GeoPoint(5, 5)));
        Assert.False(rect.ContainsPoint(new GeoPoint(11, 5)));
        Assert.True(rect.Intersect(new GeoRect(5, 15, 15, 25)));
        Assert.False(rect.Intersect(new GeoRect(11, 0, 12, 5)));
        Near(new GeoPoint(5, 10), rect.Center);
        Assert.Equal((20.0, 10.0), (rect.Width(), rect.Height()));

        // A triangle, closed by repeating its first vertex.
        GeoPoly poly = new GeoPoly(new[] { new GeoPoint(0, 0), new GeoPoint(0, 10), new GeoPoint(10, 0), new GeoPoint(0, 0) });
        Near(new GeoPoint(0, 0), poly.BoundingBox.SouthWest);
        Near(new GeoPoint(10, 10), poly.BoundingBox.NorthEast);
        Assert.True(poly.PointIsInside(new GeoPoint(2, 2)));
        // (8, 8) lies beyond the hypotenuse lat + lon = 10, while (5, 5) sits on it and counts as
        // inside.
        Assert.False(poly.PointIsInside(new GeoPoint(8, 8)));
        Assert.True(poly.PointIsInside(new GeoPoint(5, 5)));
        // Open, the edge from the last vertex back to the first is still an edge: (1, 8) lies beyond it.
        Assert.False(new GeoPoly(new[] { new GeoPoint(0, 0), new GeoPoint(10, 3), new GeoPoint(5, 10) }).PointIsInside(new GeoPoint(1, 8)));
    }

    [Fact]
    public void Coordinate_formatting_and_parts()
    {
        // Fixes the decimal separator to '.' so the formatted strings compare exactly.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Each string is a hemisphere letter, then whole degrees (three digits for longitude, as
        // E020 shows), then minutes with four decimals.
        Assert.Equal("N10° 30.0000'", new GeoPoint(10.5, 0).LatitudeString);
        Assert.Equal("S10° 30.0000'", new GeoPoint(-10.5, 0).LatitudeString);
        Assert.Equal("E020° 15.0000'", new GeoPoint(0, 20.25).LongitudeString);
        Assert.Equal("W020° 15.0000'", new GeoPoint(0, -20.25).LongitudeString);
        Assert.Equal((10.0, 30.0), (GeoPoint.Degrees(-10.5), GeoPoint.Minutes(-10.5)));
        // 0.5125° is 30.75 minutes, and 0.75 minutes is 45 seconds, for either sign.
        Assert.Equal(45, GeoPoint.Seconds(10.5125), 1e-6);
        Assert.Equal(45, GeoPoint.Seconds(-10.5125), 1e-6);
        Assert.False(new GeoPoint(double.NaN, 0).IsValid);
    }

    [Fact]
    public void Longitudes_and_line_distance()
    {
        Assert.Equal(270, GeoTools.MapLongitudeTo0_360(-90));
        Assert.Equal(-90, GeoTools.MapLongitudeTo180_180(270));
        Assert.Equal(20, GeoTools.GeoLonDistance(170, -170), 9);
        // 170 + 20 = 190 wraps to -170, and -170 − 20 = -190 wraps to 170.
        Assert.Equal(-170, GeoTools.Rotate(170, 20));
        Assert.Equal(170, GeoTools.Rotate(-170, -20));

        GeoPoint a = new GeoPoint(0, 0), b = new GeoPoint(0, 10);
        Assert.Equal(111319.49, GeoTools.GetLineToPointDistance(a, b, new GeoPoint(1, 5)), 0.01);
        // (1, 15) projects beyond b, and this function then returns double.MaxValue instead of the
        // distance to the nearer end.
        Assert.Equal(double.MaxValue, GeoTools.GetLineToPointDistance(a, b, new GeoPoint(1, 15)));
    }
}
