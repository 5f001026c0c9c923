/*
 * Exercises the signed-in pages for persons, vehicles, events and the multi-step ride creation,
 * each test under its own new accounts on the shared fixture. Helpers pull a link's href and a
 * page's hidden fields out of the HTML. This lets a test follow the steps as a browser would,
 * carrying the state each step left in hidden inputs into the next query string. Results are
 * checked both in the rendered pages and, through the fixture's Query, in the stored rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Shride.Models;
using Xunit;

namespace Shride.Tests
{
    [Collection("Shride")]
    public class UserTests
    {
        private ShrideFixture shride;

        public UserTests(ShrideFixture fixture)
        {
            shride = fixture;
        }

        /// <summary>
        /// Returns the href of the first anchor whose text equals the given text. The text goes
        /// into the pattern unescaped, and the result is empty when no such link exists.
        /// </summary>
        private static string Link(string page, string text) => Regex.Match(page, $"<a href=\"([^\"]*)\">{text}</a>").Groups[1].Value;

        /// <summary>The page's hidden fields and the given ones, as a query.</summary>
        private static string Query(string page, params (string Name, string Value)[] fields) =>
            string.Join("&", Regex.Matches(page, "type=\"hidden\" name=\"(\\w+)\" value=\"([^\"]*)\"")
                .Select(match => (match.Groups[1].Value, match.Groups[2].Value)).Concat(fields).Distinct()
                .Select(field => field.Item1 + "=" + WebUtility.UrlEncode(field.Item2)));

        [Fact]
        public async Task AddedPersonIsListedForItsAccountOnly()
        {
            HttpClient client = await shride.SignedIn("fia");
            HttpClient other = await shride.SignedIn("gustav");

            await client.Submit("/User/CreatePerson", "/User/PersonAssigned", ("FirstName", "Fia"), ("LastName", "Lund"), ("BirthDate", "1990-05-01"));
            // A bare GET to the action that stores a submitted person. The later check shows it
            // adds nothing.
            await client.GetAsync("/User/PersonAssigned?FirstName=Via&LastName=Lank");

            Assert.Contains("Fia Lund, 1990-05-01", await client.Page("/User/Persons"));
            Assert.DoesNotContain("Via Lank", await client.Page("/User/Persons"));
            // A second account's list must not show the first account's person.
            Assert.DoesNotContain("Fia Lund", await other.Page("/User/Persons"));
        }

        [Fact]
        public async Task VehicleIsAddedOnlyWithAntiforgeryToken()
        {
            HttpClient client = await shride.SignedIn("hanna");

            // Posted with no token and without fetching a form page first, so the app must answer
            // 400 and store nothing.
            HttpResponseMessage withoutToken = await client.PostAsync("/User/VehicleAssigned",
                new FormUrlEncodedContent(new Dictionary<string, string> { ["RegNr"] = "UTAN11", ["Seats"] = "2" }));
            await client.Submit("/User/AddNewVehicle", "/User/VehicleAssigned", ("RegNr", "HEJ123"), ("Seats", "5"));

            Assert.Equal(HttpStatusCode.BadRequest, withoutToken.StatusCode);
            string vehicles = await client.Page("/User/Vehicles");
            Assert.Contains("HEJ123, 5 platser", vehicles);
            Assert.DoesNotContain("UTAN11", vehicles);
        }

        [Fact]
        public async Task EventIsStoredAtTheFoundPlace()
        {
            HttpClient client = await shride.SignedIn("erik");

            // Submitting without any search first leaves the client on the CreateEvent page
            // instead of CreatedEvent.
            Assert.Equal("/User/CreateEvent", (await client.Submit("/User/CreateEvent", "/User/CreatedEvent", ("locationName", "Ingenstans"))).Path());
            Assert.Contains("Kunde ej hitta plats, försök igen.", await client.Page("/User/CreateEvent?userSearchQuery=Atlantis"));
            // The form page is fetched with a search query, so the token comes from the page that
            // shows that search's result.
            HttpResponseMessage created = await client.Submit("/User/CreateEvent?userSearchQuery=Slite", "/User/CreatedEvent",
                ("locationName", "Slite, Gotland, Sverige"));

            Assert.Contains("Slite, Gotland, Sverige", await created.Text());
            // The event is read back through its account. Single fails if the account holds none
            // or more than one.
            Event stored = shride.Query(context => context.Accounts.Include(a => a.Events).Single(a => a.Name == "erik").Events.Single());
            Assert.Equal((57.7072, 18.8067), (stored.LocationLat, stored.LocationLng));
        }

        [Fact]
        public async Task RideIsCreatedThroughAllSteps()
        {
            HttpClient client = await shride.SignedIn("david");
            HttpClient other = await shride.SignedIn("olle");
            // The other account's person exists only so that a later request can try to use it.
            await other.Submit("/User/CreatePerson", "/User/PersonAssigned", ("FirstName", "Olle"), ("LastName", "Annan"), ("BirthDate", "1970-01-02"));
            await client.Submit("/User/CreatePerson", "/User/PersonAssigned", ("FirstName", "David"), ("LastName", "Berg"), ("BirthDate", "1980-01-02"));
            // With no ride in progress, the CreatedRide page sends the client back to CreateRide.
            Assert.Equal("/User/CreateRide", (await client.GetAsync("/User/CreatedRide")).Path());
            string chosen = "startLat=57.6394&startLon=18.2948&confirmStart=Visby&endLat=57.7072&endLon=18.8067&confirmEnd=Slite";
            // The chosen seat count comes back as a field value on the page, so later steps carry
            // it along.
            Assert.Contains("name=\"seats\" value=\"2\"", await client.Page("/User/CreateRide?seats=2&" + chosen));
            await client.Submit("/User/AddNewVehicle", "/User/VehicleAssigned", ("RegNr", "GOT123"), ("Seats", "4"));
            (int vehicle, int otherPerson) = shride.Query(context => (context.Vehicles.Single(v => v.RegNr == "GOT123").VehicleId,
                context.Persons.Single(p => p.FirstName == "Olle").PersonId));
            // Confirms a ride directly, using another account's person. The final assertions show
            // this request stored no ride: only one ride uses the vehicle, and its sole person is
            // the account's own.
            await client.GetAsync($"/User/CreateRide?confirm=true&{chosen}&vehicleId={vehicle}&personId={otherPerson}&seats=4&departure=2026-12-20T08:30");

            // Searches for the start, then follows the link that picks it. The resulting page
            // holds the chosen start in hidden fields.
            string page = await client.Page(Link(await client.Page("/User/CreateRide?userSearchQuery=Visby"), "Välj som start"));
            // Those hidden fields are replayed together with a new search for the destination, as
            // the form would submit them.
            page = await client.Page("/User/CreateRide?" + Query(page, ("userSearchQuery", "Slite")));
            page = await client.Page(Link(page, "Välj som mål"));
            Assert.Contains("Avstånd: 31,5 km.", page);
            // The vehicle and person ids are read from the option values the page offers, so only
            // the account's own vehicle and person are sent.
            string created = await client.Page("/User/CreateRide?" + Query(page,
                ("vehicleId", Regex.Match(page, "<option value=\"(\\d+)\">GOT123").Groups[1].Value),
                ("personId", Regex.Match(page, "<option value=\"(\\d+)\">David Berg").Groups[1].Value),
                ("seats", "4"), ("departure", "2026-12-20T08:30")));

            Assert.Contains("Från Visby, Gotland, Sverige till Slite, Gotland, Sverige", created);
            // Four seats were asked for and three are free, one being taken by the driver. The
            // stored ride below keeps the same 3.
            Assert.Contains("3 lediga platser. Förare: David Berg. Fordon: GOT123.", created);
            await client.GetAsync("/User/CreatedRide");
            // Include loads Vehicle and Persons before the Query scope closes. Single also proves
            // that only one ride uses this vehicle.
            Ride ride = shride.Query(context => context.Rides.Include(r => r.Vehicle).Include(r => r.Persons).Single(r => r.Vehicle.RegNr == "GOT123"));
            Assert.Equal(("Visby, Gotland, Sverige", "Slite, Gotland, Sverige", 3), (ride.Start, ride.End, ride.Seats));
            Assert.Equal("David", ride.Persons.Single().FirstName);
        }
    }
}
