// Stand-in for the two outside map services that Shride calls, answered from the place list
// places.csv beside this file: a place search, /search.php?q=...&format=jsonv2, and a routing
// service, /v2/directions/driving-car?start=lon,lat&end=lon,lat.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.Create(args);
var invariant = CultureInfo.InvariantCulture;
var places = File.ReadAllLines(Path.Combine(app.Environment.ContentRootPath, "places.csv"))
    .Where(line => !line.StartsWith('#'))
    .Select(line => line.Split(';'))
    .Select(field => (Name: field[0], Lat: double.Parse(field[1], invariant), Lon: double.Parse(field[2], invariant)))
    .ToList();

// The great-circle distance in metres.
double Distance(double lat1, double lon1, double lat2, double lon2)
{
    double Radians(double degrees) => degrees * Math.PI / 180;
    double a = Math.Pow(Math.Sin(Radians(lat2 - lat1) / 2), 2)
        + Math.Cos(Radians(lat1)) * Math.Cos(Radians(lat2)) * Math.Pow(Math.Sin(Radians(lon2 - lon1) / 2), 2);
    return 2 * 6371000 * Math.Asin(Math.Sqrt(a));
}

// The bounding box is a fixed span around the point, unlike Nominatim, which gives the place's own
// extent.
object Found((string Name, double Lat, double Lon) place)
{
    string Text(double number) => number.ToString(invariant);
    return new
    {
        display_name = place.Name,
        lat = Text(place.Lat),
        lon = Text(place.Lon),
        boundingbox = new[] { Text(place.Lat - 0.02), Text(place.Lat + 0.02), Text(place.Lon - 0.04), Text(place.Lon + 0.04) }
    };
}

// Two numbers "lat lon" give the nearest place; other words give the places whose name holds each.
app.MapGet("/search.php", (string q) =>
{
    string[] numbers = q.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (numbers.Length == 2
        && double.TryParse(numbers[0], NumberStyles.Float, invariant, out double lat)
        && double.TryParse(numbers[1], NumberStyles.Float, invariant, out double lon))
    {
        return Results.Json(new[] { Found(places.MinBy(place => Distance(lat, lon, place.Lat, place.Lon))) });
    }
    string[] words = Regex.Split(q, @"\W+").Where(word => word != "").ToArray();
    return Results.Json(places
        .Where(place => words.All(word => place.Name.Contains(word, StringComparison.OrdinalIgnoreCase)))
        .Select(Found));
});

// Gives the straight great-circle distance in metres, not a driving route's length as
// OpenRouteService does, and never checks an api_key.
app.MapGet("/v2/directions/driving-car", (string start, string end) =>
{
    double[] from = start.Split(',').Select(number => double.Parse(number, invariant)).ToArray();
    double[] to = end.Split(',').Select(number => double.Parse(number, invariant)).ToArray();
    double distance = Distance(from[1], from[0], to[1], to[0]);
    return Results.Json(new { features = new[] { new { properties = new { summary = new { distance } } } } });
});

app.Run();
