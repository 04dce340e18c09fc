// Stand-in for the reverse-geocoding and weather web services that the app calls,
// serving data from places.json. Also works as an HTTP proxy target (absolute-form requests).
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;

namespace Services;

public record Place(string CityZh, string DistrictZh, string CityEn, string DistrictEn, double Lat, double Lon,
    double Temp, int Humidity, double Pressure, int Id, string Main, string DescZh, string DescEn, string Icon);

public static class StandInServices
{
    public static WebApplication Start(string url = "http://127.0.0.1:8790")
    {
        var places = JsonSerializer.Deserialize<Place[]>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "places.json")),
            new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All));
        var app = builder.Build();
        app.Urls.Clear();
        app.Urls.Add(url);

        app.MapGet("/geocoder/rgc/1.0", (HttpRequest req) =>
        {
            if (!TryCoords(req, "long", out var lat, out var lon))
                return Results.Json(new { resultCode = "ERROR", resultDescription = "Invalid coordinates: lat and long must be valid numbers." });
            var (p, km) = Nearest(places, lat, lon);
            if (km > 50) return Results.Json(new { resultCode = "OK", places = Array.Empty<object>() });
            bool zh = req.Headers.AcceptLanguage.ToString().StartsWith("zh", StringComparison.OrdinalIgnoreCase);
            var address = new { city = zh ? p.CityZh : p.CityEn, district = zh ? p.DistrictZh : p.DistrictEn };
            return Results.Json(new { resultCode = "OK", places = new[] { new { address } } });
        });

        app.MapGet("/data/2.5/weather", (HttpRequest req) =>
        {
            if (!TryCoords(req, "lon", out var lat, out var lon))
                return Results.Json(new { cod = "400", message = "wrong latitude or longitude" }, statusCode: 400);
            // Weather comes from the nearest fixed entry in places.json, so a place gives the same
            // temperature and description on every call, unlike a live weather service.
            var p = Nearest(places, lat, lon).Place;
            bool zh = string.Equals(req.Query["lang"], "zh_cn", StringComparison.OrdinalIgnoreCase);
            return Results.Json(new
            {
                main = new { temp = p.Temp, humidity = p.Humidity, pressure = p.Pressure },
                weather = new[] { new { id = p.Id, main = p.Main, description = zh ? p.DescZh : p.DescEn, icon = p.Icon } },
                name = zh ? p.CityZh : p.CityEn
            });
        });

        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    static bool TryCoords(HttpRequest req, string lonKey, out double lat, out double lon)
    {
        lon = 0;
        return Num(req.Query["lat"], out lat) && Num(req.Query[lonKey], out lon) && Math.Abs(lat) <= 90 && Math.Abs(lon) <= 180;
    }

    static bool Num(string? s, out double v) =>
        double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) && double.IsFinite(v);

    static (Place Place, double Km) Nearest(Place[] places, double lat, double lon) =>
        places.Select(p => (p, Km(lat, lon, p.Lat, p.Lon))).MinBy(t => t.Item2);

    static double Km(double lat1, double lon1, double lat2, double lon2)
    {
        double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLon = (lon2 - lon1) * r;
        double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin(dLon / 2), 2);
        return 6371 * 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
    }

    public static async Task Main(string[] args)
    {
        string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8790";
        var app = Start(url);
        Console.WriteLine($"Stand-in services listening on {url}");
        await app.WaitForShutdownAsync();
    }
}
