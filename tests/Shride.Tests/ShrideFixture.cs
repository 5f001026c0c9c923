/*
 * Starts the map services app on a real loopback port and the Shride app in memory. Shride's two
 * connection strings point at files in a new temporary folder, and both map URLs point at the
 * address the map app actually bound. Tests reach Shride through Shride.CreateClient, read the
 * database through Query, and post forms through the Browser extensions, which fetch each form
 * page first to get its antiforgery token. One fixture serves the whole collection, and Dispose
 * stops both apps before deleting the folder.
 */
extern alias MapServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Shride.Models;
using Xunit;

namespace Shride.Tests
{
    /// <summary>
    /// Shride through its own start, on fresh database files, with the map services stand-in
    /// listening on 127.0.0.1.
    /// </summary>
    public class ShrideFixture : IDisposable
    {
        private WebApplicationFactory<MapServices::Program> mapServices = new WebApplicationFactory<MapServices::Program>();
        /// <summary>
        /// Each fixture gets a new folder, so Rides.db and Users.db start absent on every run.
        /// </summary>
        private string folder = Directory.CreateTempSubdirectory("shride").FullName;

        public WebApplicationFactory<Program> Shride { get; }

        public ShrideFixture()
        {
            // Port 0 lets the system pick a free port. The real port is known only after
            // StartServer, which is why the address is read from the server features afterwards.
            mapServices.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
            mapServices.StartServer();
            // The first bound address serves as both the search URL and the routing URL.
            string address = mapServices.Services.GetRequiredService<IServer>()
                .Features.Get<IServerAddressesFeature>().Addresses.First();
            Shride = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder
                .UseSetting("ConnectionStrings:Rides", $"Data Source={folder}/Rides.db")
                .UseSetting("ConnectionStrings:Users", $"Data Source={folder}/Users.db")
                .UseSetting("MapSearchUrl", address)
                .UseSetting("MapRoutingUrl", address));
        }

        /// <summary>
        /// Each call opens and disposes its own scope, so the context lives only while the query
        /// runs. Callers therefore Include any navigation they read from the returned entities.
        /// </summary>
        public T Query<T>(Func<RideDbContext, T> query)
        {
            using var scope = Shride.Services.CreateScope();
            return query(scope.ServiceProvider.GetRequiredService<RideDbContext>());
        }

        /// <summary>Registers the name with password Hemligt1 and signs it in.</summary>
        public async Task<HttpClient> SignedIn(string name)
        {
            // Clients from CreateClient keep cookies between requests, so the sign-in cookie from
            // the login post stays on the returned client.
            HttpClient client = Shride.CreateClient();
            await client.Submit("/Home/CreateUser", "/Home/AccountCreated",
                ("Name", name), ("Password", "Hemligt1"), ("Email", name + "@exempel.se"), ("Phone", "0701234567"));
            await client.Submit("/Home/Login", "/Home/Login", ("Name", name), ("Password", "Hemligt1"));
            return client;
        }

        public void Dispose()
        {
            // Both apps are disposed before the folder is deleted, so their database files are
            // released first.
            Shride.Dispose();
            mapServices.Dispose();
            Directory.Delete(folder, true);
        }
    }

    public static class Browser
    {
        /// <summary>Posts the fields to the action with the antiforgery token of the form page.</summary>
        public static async Task<HttpResponseMessage> Submit(this HttpClient client, string formPage, string action,
            params (string Name, string Value)[] fields)
        {
            // Fetching the form page also sets the antiforgery cookie on the client, and the token
            // in the hidden field must match that cookie.
            string form = await client.GetStringAsync(formPage);
            // Duplicate field names make ToDictionary throw. A field named
            // __RequestVerificationToken would be overwritten by the next line.
            var values = fields.ToDictionary(field => field.Name, field => field.Value);
            values["__RequestVerificationToken"] = Regex.Match(form, "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]*)\"").Groups[1].Value;
            return await client.PostAsync(action, new FormUrlEncodedContent(values));
        }

        /// <summary>
        /// Redirects are followed, so this is the path of the last request made, and tests use it
        /// to see where a redirect ended.
        /// </summary>
        public static string Path(this HttpResponseMessage response) => response.RequestMessage.RequestUri.AbsolutePath;

        /// <summary>The page's text, with its HTML character references decoded.</summary>
        public static async Task<string> Text(this HttpResponseMessage response) =>
            WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());

        public static async Task<string> Page(this HttpClient client, string path) => await (await client.GetAsync(path)).Text();
    }

    /// <summary>
    /// Binds the name used in the test classes' Collection attribute to one shared ShrideFixture.
    /// </summary>
    [CollectionDefinition("Shride")]
    public class ShrideCollection : ICollectionFixture<ShrideFixture>
    {
    }
}
