/*
 * Drives the public pages and the sign-in flow over HTTP through the shared fixture, then checks
 * both the rendered HTML and the stored rows. Each test uses its own user names, because the
 * collection fixture gives every test class one app and one pair of database files, so rows
 * written by other tests stay visible. Database checks go through the fixture's Query, which opens
 * a fresh scope per call, so they see only what earlier requests have already saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Shride.Models;
using Xunit;

namespace Shride.Tests
{
    /// <summary>
    /// Joining this collection gives the class the same fixture instance as UserTests, and xUnit
    /// runs the tests of one collection one after another, not in parallel.
    /// </summary>
    [Collection("Shride")]
    public class HomeTests
    {
        private ShrideFixture shride;

        public HomeTests(ShrideFixture fixture)
        {
            shride = fixture;
        }

        [Fact]
        public async Task PublicPagesOpen()
        {
            HttpClient client = shride.Shride.CreateClient();
            Assert.Contains("Dela resor med andra.", await client.Page("/"));
            Assert.Contains("Shride hjälper dig att hitta och dela resor.", await client.Page("/Home/About"));
            Assert.Contains("Har du frågor? Kontakta Shride.", await client.Page("/Home/Contact"));
        }

        [Fact]
        public async Task RegisteredUserSignsInToDashboard()
        {
            HttpClient client = await shride.SignedIn("anna");

            HttpResponseMessage dashboard = await client.GetAsync("/User/Dashboard");

            Assert.Equal("/User/Dashboard", dashboard.Path());
            Assert.Contains("anna@exempel.se", await dashboard.Text());
            // Counting Account rows by name shows that registration also wrote exactly one row
            // through RideDbContext, not only an Identity user.
            Assert.Equal(1, shride.Query(context => context.Accounts.Count(a => a.Name == "anna")));
        }

        [Fact]
        public async Task RefusedRegistrationShowsFormAgain()
        {
            HttpClient client = shride.Shride.CreateClient();

            // The password is empty. The response still carries the form's action, which shows the
            // form was rendered again instead of a redirect.
            HttpResponseMessage response = await client.Submit("/Home/CreateUser", "/Home/AccountCreated",
                ("Name", "utanlosen"), ("Password", ""), ("Email", "u@exempel.se"), ("Phone", "1"));

            Assert.Contains("action=\"/Home/AccountCreated\"", await response.Text());
            // UserManager is a scoped service, so it needs its own scope. The null user and the
            // zero Account count together show that neither store kept the name.
            using var scope = shride.Shride.Services.CreateScope();
            Assert.Null(await scope.ServiceProvider.GetRequiredService<UserManager<IdentityUser>>().FindByNameAsync("utanlosen"));
            Assert.Equal(0, shride.Query(context => context.Accounts.Count(a => a.Name == "utanlosen")));
        }

        [Fact]
        public async Task WrongPasswordOrNameShowsIncorrect()
        {
            HttpClient client = await shride.SignedIn("bertil");
            // SignedIn leaves the client signed in, so it signs out first to get the login form to
            // answer the failed attempts.
            await client.GetAsync("/Home/Logout");

            HttpResponseMessage wrongPassword = await client.Submit("/Home/Login", "/Home/Login", ("Name", "bertil"), ("Password", "Fel12345"));
            HttpResponseMessage unknownName = await client.Submit("/Home/Login", "/Home/Login", ("Name", "okand"), ("Password", "Hemligt1"));
            // A wrong password, an unknown name and an empty name must all yield the same word on
            // the page.
            HttpResponseMessage emptyName = await client.Submit("/Home/Login", "/Home/Login", ("Name", ""), ("Password", "Hemligt1"));

            Assert.Contains("Incorrect", await wrongPassword.Text());
            Assert.Contains("Incorrect", await unknownName.Text());
            Assert.Contains("Incorrect", await emptyName.Text());
        }

        [Fact]
        public async Task SeededLoginSignsIn()
        {
            HttpClient client = shride.Shride.CreateClient();

            // No test registers this name, so the sign-in can only succeed if the app creates the
            // user at startup. The same test then checks for an Admin role.
            HttpResponseMessage response = await client.Submit("/Home/Login", "/Home/Login", ("Name", "Passenger"), ("Password", "ettStarktLösenord1"));

            Assert.Equal("/User/Dashboard", response.Path());
            using var scope = shride.Shride.Services.CreateScope();
            Assert.True(await scope.ServiceProvider.GetRequiredService<RoleManager<IdentityRole>>().RoleExistsAsync("Admin"));
        }

        [Fact]
        public async Task LogoutSignsOut()
        {
            HttpClient client = await shride.SignedIn("cecilia");

            await client.GetAsync("/Home/Logout");

            // The client follows redirects, so after signing out, a request for the dashboard ends
            // on the login page, and Path reports that page.
            Assert.Equal("/Home/Login", (await client.GetAsync("/User/Dashboard")).Path());
        }

        [Fact]
        public async Task SearchPagesListStoredRidesAndEvents()
        {
            // Rows are written straight into the context, bypassing the forms. The event hangs off
            // a new Account through its Events list, and the SaveChanges count is returned only to
            // give Query a result.
            shride.Query(context =>
            {
                context.Rides.Add(new Ride { Start = "Hemse", End = "Ljugarn", Seats = 3 });
                context.Accounts.Add(new Account { Name = "arrangor", Events = new List<Event> { new Event { LocationLat = 57.123, LocationLng = 18.5 } } });
                return context.SaveChanges();
            });
            HttpClient client = shride.Shride.CreateClient();

            Assert.Contains("Hemse - Ljugarn", await client.Page("/Home/SearchRide"));
            // Decimals are rendered with a comma, so latitude 57.123 and longitude 18.5 appear as
            // 57,123 and 18,5, joined by a comma and a space.
            Assert.Contains("57,123, 18,5", await client.Page("/Home/SearchEvent"));
        }
    }
}
