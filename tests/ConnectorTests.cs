/*
 * Checks both ITypeConnector operations against anonymous host-style objects: Approximation merges
 * a position series and value series into time-ordered rows, and DouglasPeuckerAngleDist thins a
 * track. The type argument picks the geometry, 0 linear in degrees and 1 geographical in metres,
 * so each reduction theory pairs a type with an epsilon in that unit. Obs builds every timestamp
 * from Noon, so assertions can compare rows by minute alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvovik.Plugin.ObservationReductionApproximation.Geometrix;
using Telvovik.Plugin.ObservationReductionApproximation.ObservationTypeConnector;
using Xunit;

// Host-side objects are anonymous here: TypeConnector reads them by their property names, as it reads the host's.
public class ConnectorTests
{
    static readonly DateTime Noon = new DateTime(2026, 6, 1, 12, 0, 0);
    readonly ITypeConnector connector = new TypeConnector();

    static object Pos(double lat, double lon, double alt = 0) => new { Altitude = alt, Latitude = lat, Longitude = lon };
    static object Obs(int minute, object value) => new { Timestamp = Noon.AddMinutes(minute), Value = value };

    [Fact]
    public void Approximation_linear_merges_in_time_order_and_interpolates_positions_and_values()
    {
        // Positions fall at minutes 0 and 10 and values at 5 and 11, so the merged rows fall at 0,
        // 5, 10 and 11. Minute 5 is halfway between the positions, giving latitude (10+12)/2 = 11,
        // longitude 22 and altitude 150.
        var rows = connector.Approximation(new[] { Obs(0, Pos(10, 20, 100)), Obs(10, Pos(12, 24, 200)) },
            new List<object[]> { new[] { Obs(5, 5.0), Obs(11, 11.0) } }, 0);

        Assert.Equal(new[] { 0, 5, 10, 11 }, rows.Select(r => r.Timestamp.Minute));
        Assert.Equal((11.0, 22.0, 150.0), (rows[1].Position.Latitude, rows[1].Position.Longitude, rows[1].Position.Altitude));
        Assert.Equal("Position calculated linear", rows[1].Note);
        // The value at minute 10 is interpolated from 5.0 at minute 5 to 11.0 at minute 11: 5 +
        // 6·5/6 = 10. The 9 means decimal places, not a tolerance.
        Assert.Equal(10.0, rows[2].Values[0].Value, 9);
        // Nothing is extrapolated: no value exists before minute 0, and no position exists after
        // minute 10.
        Assert.Null(rows[0].Values[0]);
        Assert.Null(rows[3].Position);
    }

    [Fact]
    public void Approximation_geographical_puts_the_position_on_the_rhumb_line()
    {
        var rows = connector.Approximation(new[] { Obs(0, Pos(50, 0)), Obs(10, Pos(52, 4)) }, new List<object[]> { new[] { Obs(5, 1.0) } }, 1);

        GeoPoint a = new GeoPoint(50, 0), b = new GeoPoint(52, 4), mid = new GeoPoint(rows[1].Position.Latitude, rows[1].Position.Longitude);
        double whole = GeoTools.GetRhumbDistance(a, b);
        Assert.Equal(whole / 2, GeoTools.GetRhumbDistance(a, mid), 1e-3 * whole);
        Assert.Equal(whole, GeoTools.GetRhumbDistance(a, mid) + GeoTools.GetRhumbDistance(mid, b), 1e-6 * whole);
        Assert.Equal("Position calculated geographical", rows[1].Note);
    }

    [Fact]
    public void Approximation_fills_a_null_position_and_merges_one_timestamp_into_one_row()
    {
        // The values share timestamps 0 and 10 with the positions, so five inputs give three rows.
        // Minute 5 gets position (1, 1) and value 2, halfway between 1 and 3.
        var rows = connector.Approximation(new[] { Obs(0, Pos(0, 0)), Obs(5, null), Obs(10, Pos(2, 2)) },
            new List<object[]> { new[] { Obs(0, 1.0), Obs(10, 3.0) } }, 0);

        Assert.Equal(3, rows.Count);
        Assert.Equal((1.0, 1.0), (rows[1].Position.Latitude, rows[1].Position.Longitude));
        Assert.Equal(2.0, rows[1].Values[0].Value, 9);
        Assert.Equal((0.0, 1.0), (rows[0].Position.Latitude, rows[0].Values[0].Value));
    }

    [Theory]
    [InlineData(0, 0.01)]
    [InlineData(1, 100.0)]
    public async Task Reduction_drops_a_point_near_the_line_and_keeps_one_far_off(int type, double epsilon)
    {
        // (0.0001, 1) lies about 11 m off the line between its neighbours; (0, 2) lies far off the line to (0.5, 3).
        var track = new[] { Pos(0, 0), Pos(0.0001, 1), Pos(0, 2), Pos(0.5, 3), Pos(0, 4) };

        var kept = connector.DouglasPeuckerAngleDist(track, epsilon, type);

        // Both epsilons, 0.01 degrees and 100 m, exceed the 11 m offset, so longitude 1 is
        // dropped.
        Assert.Equal(new[] { 0.0, 2, 3, 4 }, kept.Select(p => p.Longitude));
        // With epsilon 0 every point is kept, and the reduction must end.
        var all = await Task.Run(() => connector.DouglasPeuckerAngleDist(track, 0, type)).WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(5, all.Length);
    }

    [Theory]
    [InlineData(0, 0.5, 1.5)]
    [InlineData(1, 100000.0, 150000.0)]
    public void Reduction_measures_a_point_beyond_the_segment_to_the_nearer_end(int type, double below, double above)
    {
        // (0, 2) lies on the line, one degree beyond its end (0, 1) and two beyond its start (0, 0).
        var track = new[] { Pos(0, 0), Pos(0, 2), Pos(0, 1) };

        // (0, 2) lies on the infinite line, so only its distance to the nearer end, one degree or
        // about 111 km, puts it above the lower threshold and below the upper one.
        Assert.Equal(3, connector.DouglasPeuckerAngleDist(track, below, type).Length);
        Assert.Equal(2, connector.DouglasPeuckerAngleDist(track, above, type).Length);
    }
}
