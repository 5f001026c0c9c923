/*
 * Checks the signed-in account pages end to end through the running app: search, booking, the
 * dashboard, account deletion and the login redirect, plus one direct repository call. Tests sign
 * in by name through the shared fixture and read the ride database back with shride.Query to
 * confirm what the pages stored.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Shride.Models;
using Xunit;

namespace Shride.Tests
{
    /// <summary>
    /// Tests in the "Shride" collection share one fixture and do not run in parallel with each
    /// other.
    /// </summary>
    [Collection("Shride")]
    public class AccountTests
    {
        private ShrideFixture shride;

        public AccountTests(ShrideFixture fixture)
        {
            shride = fixture;
        }

        /// <summary>
        /// Writes a ride with 3 free seats straight to the database and returns the key Entity
        /// Framework assigned on SaveChanges, so tests need not go through the ride form.
        /// </summary>
        private int StoredRide(string start, string end) => shride.Query(context =>
        {
            var ride = new Ride { Start = start, End = end, Seats = 3 };
            context.Rides.Add(ride);
            context.SaveChanges();
            return ride.RideId;
        });

        [Fact]
        public async Task UserSearchesListRidesAndEvents()
        {
            HttpClient client = await shride.SignedIn("ivar");
            int id = StoredRide("Roma", "Burgsvik");
            await client.Submit("/User/CreateEvent?userSearchQuery=Hemse", "/User/CreatedEvent", ("locationName", "Hemse"));

            // A search with both ends, and one with only a start, must each list the stored ride.
            Assert.Contains($"<a href=\"/User/BookRide/{id}\">Boka</a>", await client.Page("/User/UserSearchRide?start=Visby&end=Slite"));
            Assert.Contains("Roma - Burgsvik", await client.Page("/User/UserSearchRide?start=Visby"));
            // The event saved at Hemse is listed with its coordinates written with decimal commas.
            Assert.Contains("57,2375, 18,3728", await client.Page("/User/UserSearchEvent"));
        }

        [Fact]
        public async Task BookingTakesOneSeatForTheChosenPerson()
        {
            HttpClient client = await shride.SignedIn("jonna");
            await client.Submit("/User/CreatePerson", "/User/PersonAssigned", ("FirstName", "Jonna"), ("LastName", "Ek"), ("BirthDate", "2001-03-04"));
            int id = StoredRide("Klintehamn", "Visby");
            int personId = shride.Query(context => context.Persons.Single(p => p.FirstName == "Jonna").PersonId);

            HttpResponseMessage booked = await client.Submit($"/User/BookRide/{id}", "/User/BookedRide", ("personId", personId.ToString()));

            string page = await booked.Text();
            Assert.Contains("Jonna Ek åker Klintehamn - Visby. 2 lediga platser kvar.", page);
            Assert.Contains($"Resa {id}: 1 plats bokad", page);
            Ride ride = shride.Query(context => context.Rides.Include(r => r.Persons).Single(r => r.RideId == id));
            // The database must agree: 3 seats minus one booking leaves 2, and the chosen person
            // is the ride's only linked person.
            Assert.Equal((2, personId), (ride.Seats, ride.Persons.Single().PersonId));
        }

        [Fact]
        public async Task DashboardShowsRidesAndVehicles()
        {
            HttpClient client = await shride.SignedIn("karl");
            await client.Submit("/User/AddNewVehicle", "/User/VehicleAssigned", ("RegNr", "KAR456"), ("Seats", "3"));
            StoredRide("Fårösund", "Slite");

            string dashboard = await client.Page("/User/Dashboard");

            Assert.Contains("Fårösund - Slite", dashboard);
            Assert.Contains("KAR456, 3 platser", dashboard);
        }

        [Fact]
        public async Task DeletedAccountCannotSignIn()
        {
            HttpClient client = await shride.SignedIn("lisa");

            HttpResponseMessage deleted = await client.Submit("/User/DeleteAccount", "/User/DeleteAccount");
            HttpResponseMessage login = await client.Submit("/Home/Login", "/Home/Login", ("Name", "lisa"), ("Password", "Hemligt1"));

            // The DeleteAccount POST goes on to Home/Logout, which ends at "/", and signing in
            // again afterwards must be refused.
            Assert.Equal("/", deleted.Path());
            Assert.Contains("Incorrect", await login.Text());
        }

        [Fact]
        public async Task AccountPagesOpenOnlyWhenSignedIn()
        {
            HttpClient client = await shride.SignedIn("maja");
            HttpClient anonymous = shride.Shride.CreateClient();

            foreach (string page in new[] { "AccountSettings", "CreateEvent", "Dashboard", "DeleteAccount" })
            {
                // A signed-in client stays on each page's own path, while an anonymous one ends on
                // the login path set in Program.cs.
                Assert.Equal($"/Account/{page}", (await client.GetAsync($"/Account/{page}")).Path());
                Assert.Equal("/Home/Login", (await anonymous.GetAsync($"/Account/{page}")).Path());
            }
        }

        [Fact]
        public void AddAccountAddsNoSecondAccountOfAName()
        {
            // The repository is scoped, so it is taken from a scope created for this test.
            using var scope = shride.Shride.Services.CreateScope();
            IRideRepository repository = scope.ServiceProvider.GetRequiredService<IRideRepository>();

            repository.AddAccount(new Account { Name = "dubbel" });
            repository.AddAccount(new Account { Name = "dubbel" });

            Assert.Equal(1, shride.Query(context => context.Accounts.Count(a => a.Name == "dubbel")));
        }
    }
}
