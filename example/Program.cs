// This example does the host program's part, and no more: the host, which loads the plug-in, is not
// part of this project. It declares its own host-side classes, hands them to the plug-in through
// ITypeConnector, and prints what comes back.
using System;
using System.Collections.Generic;
using System.Linq;
using Telvovik.Plugin.ObservationReductionApproximation.ObservationTypeConnector;

// The host reaches the plug-in only through ITypeConnector; the classes below share no types with
// it.
ITypeConnector connector = new TypeConnector();
DateTime start = new DateTime(2026, 6, 1, 12, 0, 0);

// The connector reads these objects by reflection through the property names Timestamp and Value,
// so those names must stay as they are.
object[] positions =
{
    new Observation { Timestamp = start, Value = new Location { Latitude = 54.0, Longitude = 10.0, Altitude = 0 } },
    new Observation { Timestamp = start.AddMinutes(10), Value = new Location { Latitude = 54.1, Longitude = 10.3, Altitude = 20 } },
    new Observation { Timestamp = start.AddMinutes(20), Value = new Location { Latitude = 54.3, Longitude = 10.4, Altitude = 40 } },
};
// Measurements fall between and after the position times, at 5, 15 and 25 minutes.
object[] rpm =
{
    new Measurement { Timestamp = start.AddMinutes(5), Value = 1200 },
    new Measurement { Timestamp = start.AddMinutes(15), Value = 1500 },
    new Measurement { Timestamp = start.AddMinutes(25), Value = 1400 },
};

// The connector maps 0 to linear and every other value to geographical.
for (int type = 0; type <= 1; type++)
{
    Console.WriteLine($"Approximation, type {type} ({(type == 0 ? "linear" : "geographical")}):");
    foreach (var row in connector.Approximation(positions, new List<object[]> { rpm }, type))
    {
        // A row's Position can be null, which is printed as "-".
        string position = row.Position == null ? "-" : $"{row.Position.Latitude:F5} {row.Position.Longitude:F5} {row.Position.Altitude:F1}";
        string values = string.Join(" ", row.Values.Select(v => v.HasValue ? v.Value.ToString("F1") : "-"));
        Console.WriteLine($"  {row.Timestamp:HH:mm}  {position}  values: {values}  {row.Note}");
    }
}

// The second point lies a few metres off the line between its neighbours.
object[] track =
{
    new Location { Latitude = 54.0, Longitude = 10.0 },
    new Location { Latitude = 54.05, Longitude = 10.1001 },
    new Location { Latitude = 54.1, Longitude = 10.2 },
    new Location { Latitude = 54.3, Longitude = 10.2 },
    new Location { Latitude = 54.4, Longitude = 10.5 },
};
// Epsilon is in degrees for type 0 and in metres for type 1, hence 0.01 against 100.
foreach (var (type, epsilon, unit) in new[] { (0, 0.01, "degrees"), (1, 100.0, "metres") })
{
    Console.WriteLine($"Reduction, type {type}, epsilon {epsilon} {unit}: {track.Length} points in, kept:");
    foreach (var p in connector.DouglasPeuckerAngleDist(track, epsilon, type))
        Console.WriteLine($"  {p.Latitude:F5} {p.Longitude:F5}");
}

class Observation
{
    public DateTime Timestamp { get; set; }
    public Location Value { get; set; }
}

class Location
{
    public double Altitude { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}

class Measurement
{
    public DateTime Timestamp { get; set; }
    public double Value { get; set; }
}
