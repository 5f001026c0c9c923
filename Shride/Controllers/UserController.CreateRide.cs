/*
 * Runs the first step of ride creation. The place search is sent to the configured place-search
 * service, and its first hit fills an embedded OpenStreetMap map; once both ends are confirmed,
 * the configured routing service gives the driving distance. When the form is confirmed, the
 * parsed coordinates, seats and departure go into session under "r", with the chosen person under
 * "p" and the vehicle under "v". The request then moves on to CreatedRide, which reads them back.
 */
using Shride.Infrastructure;
using Shride.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Net;

namespace Shride.Controllers
{
    public partial class UserController : Controller
    {
        public IActionResult CreateRide(string userSearchQuery, string confirmStart, string confirmEnd, string startLat, string startLon, string endLat, string endLon, int seats, int vehicleId, int personId, DateTime departure, bool confirm)
        {
            if (confirm == true)
            {
                Ride ride = new Ride();
                // Coordinates may arrive with a dot or a comma: dots become commas and the text is
                // read as Swedish, so "57.64" and "57,64" both give 57.64. All four strings must
                // be present, since Replace on null throws.
                ride.StartLat = double.Parse(startLat.Replace('.', ','), CultureInfo.GetCultureInfo("sv-SE"));
                ride.StartLng = double.Parse(startLon.Replace('.', ','), CultureInfo.GetCultureInfo("sv-SE"));
                ride.EndLat = double.Parse(endLat.Replace('.', ','), CultureInfo.GetCultureInfo("sv-SE"));
                ride.EndLng = double.Parse(endLon.Replace('.', ','), CultureInfo.GetCultureInfo("sv-SE"));
                ride.Departure = departure;
                ride.Seats = seats;

                // These three keys hand the ride over to CreatedRide, which redirects back here if
                // "r" is missing.
                HttpContext.Session.SetJson("r", ride);
                HttpContext.Session.SetJson("p", personId);
                HttpContext.Session.SetJson("v", vehicleId);

                return RedirectToAction("CreatedRide", "User");
            }
            else
            {
                ViewBag.ListOfVehicles = repository.UserAccount.Vehicles;

                ViewBag.ListOfPersons = repository.UserAccount.Persons;

                if (ViewBag.startLat == null && ViewBag.startLon == null)
                {
                    ViewBag.startLat = startLat;
                    ViewBag.startLon = startLon;
                }

                if (ViewBag.endLat == null && ViewBag.endLon == null)
                {
                    ViewBag.endLat = endLat;
                    ViewBag.endLon = endLon;
                }

                if (ViewBag.confirmStart == null)
                {
                    ViewBag.confirmStart = confirmStart;
                }

                if (ViewBag.confirmEnd == null)
                {
                    ViewBag.confirmEnd = confirmEnd;
                }

                if (ViewBag.seats == null)
                {
                    // With no seat count given, the first vehicle's seats are the default: seats 0
                    // and a first vehicle with 4 seats gives 4, and with no vehicles it stays 0.
                    seats = seats == 0 && ViewBag.ListOfVehicles.Count > 0 ? ViewBag.ListOfVehicles[0].Seats : seats;
                    ViewBag.seats = seats;
                }

                if (ViewBag.departure == null)
                {
                    ViewBag.departure = departure;
                }

                // An empty search falls back to a fixed default query, so the page opens on a map.
                if (userSearchQuery == null)
                {
                    ViewBag.userSearchQuery = "visby gotland";
                }
                else
                {
                    ViewBag.userSearchQuery = userSearchQuery;
                }

                using WebClient client = new WebClient();
                client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
                client.Headers.Add("Referer", "http://www.microsoft.com");

#pragma warning disable CA1416
                // The query is escaped so that spaces and commas survive, e.g. "visby gotland"
                // becomes "visby%20gotland".
                string response = client.DownloadString(configuration["MapSearchUrl"] + "/search.php?q=" + EscapeQueryValue((string)ViewBag.userSearchQuery) + "&format=jsonv2");
#pragma warning restore CA1416

                dynamic results = JsonConvert.DeserializeObject(response);

                // An empty JSON array prints as "[]", which is the no-hit case.
                if (results.ToString() != "[]")
                {
                    ViewBag.locationName = results[0].display_name;
                    // The search's boundingbox is ordered south, north, west, east, and the embed
                    // link wants west, south, east, north, hence indices 2, 0, 3, 1. For example,
                    // a box [56.98, 57.02, 17.96, 18.04] gives bbox=17.96,56.98,18.04,57.02.
                    ViewBag.bboxOne = results[0].boundingbox[2];
                    ViewBag.bboxTwo = results[0].boundingbox[0];
                    ViewBag.bboxThree = results[0].boundingbox[3];
                    ViewBag.bboxFour = results[0].boundingbox[1];

                    ViewBag.lat = results[0].lat;
                    ViewBag.lon = results[0].lon;

                    ViewBag.link = "https://www.openstreetmap.org/export/embed.html?bbox=" + ViewBag.bboxOne + "%2C" + ViewBag.bboxTwo + "%2C" + ViewBag.bboxThree + "%2C" + ViewBag.bboxFour + "&amp;layer=mapnik&amp;marker=" + ViewBag.lat + "%2C" + ViewBag.lon + "";
                }
                else
                {
                    ViewBag.locationName = "Kunde ej hitta plats, försök igen.";
                    ViewBag.link = "https://www.openstreetmap.org/export/embed.html?bbox=17.976379394531254%2C57.46415790200031%2C18.58268737792969%2C57.811480309436845&amp;layer=mapnik&amp;marker=57.638234420786176%2C18.27953338623047";
                }

                // A route is requested only when both confirmed place names are set and differ;
                // the routing service takes each point as lon,lat.
                if (ViewBag.confirmStart != null && ViewBag.confirmEnd != null && ViewBag.confirmStart != ViewBag.confirmEnd)
                {
                    using WebClient wc = new WebClient();
                    wc.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
                    wc.Headers.Add("Referer", "http://www.microsoft.com");
#pragma warning disable CA1416
                    string routeResponse = wc.DownloadString(configuration["MapRoutingUrl"] + "/v2/directions/driving-car?api_key=YOUR_OPENROUTESERVICE_API_KEY&start=" + EscapeQueryValue((string)ViewBag.startLon) + "," + EscapeQueryValue((string)ViewBag.startLat) + "&end=" + EscapeQueryValue((string)ViewBag.endLon) + "," + EscapeQueryValue((string)ViewBag.endLat) + "");
#pragma warning restore CA1416
                    dynamic result = JsonConvert.DeserializeObject(routeResponse);
                    // The distance arrives in metres and is shown in km to one decimal: 12345
                    // becomes 12.3, written with the request culture's decimal sign.
                    ViewBag.distance = (Math.Round((double)(result.features[0].properties.summary.distance / 1000), 1)).ToString() + " km.";
                }

                return View();
            }
        }

        /// <summary>
        /// Gives null for null, which the string concatenation above turns into nothing.
        /// </summary>
        private static string EscapeQueryValue(string value)
        {
            return value == null ? null : Uri.EscapeDataString(value);
        }
    }
}
