/*
 * Serves ride-sharing data from RideDbContext as queries with related collections loaded, and
 * writes changes through the same context. Most writes add their object to a set or a tracked
 * parent and then call SaveChanges, which also stores any other pending tracked changes.
 * AddVehicle and AddPerson attach to the signed-in user's account, which is found by matching the
 * identity name to Account.Name. Place names are turned into coordinates by a call to the search
 * service at the configured MapSearchUrl.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System.Collections.ObjectModel;
using System.Net;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;

namespace Shride.Models
{
    public class RideRepository : IRideRepository
    {
        private RideDbContext context;
        private IHttpContextAccessor contextAccessor;
        private IConfiguration configuration;

        public RideRepository(RideDbContext ctx, IHttpContextAccessor acc, IConfiguration config)
        {
            context = ctx;
            contextAccessor = acc;
            configuration = config;
        }

        public IQueryable<Account> Accounts
        {
            // Persons, events and vehicles load with each account, so UserAccount's collections
            // can be added to directly.
            get => context.Accounts.Include(a => a.Persons)
                .Include(a => a.Events).Include(a => a.Vehicles);
        }
        public IQueryable<Event> Events
        {
            get => context.Events.Include(e => e.Rides);
        }
        public IQueryable<Person> Persons
        {
            get => context.Persons.Include(p => p.Rides);
        }
        public IQueryable<Review> Reviews
        {
            get => context.Reviews;
        }
        public IQueryable<Ride> Rides
        {
            get => context.Rides.Include(r => r.Persons)
                .Include(r => r.Transactions)
                .Include(r => r.Reviews);
        }
        public IQueryable<Transaction> Transactions
        {
            get => context.Transactions;
        }
        public IQueryable<Vehicle> Vehicles
        {
            get => context.Vehicles.Include(v => v.Rides);
        }
        /// <summary>
        /// The query runs again on every use, and First throws InvalidOperationException when no
        /// account has the signed-in user's name.
        /// </summary>
        public Account UserAccount
            => Accounts.Where(account => account.Name == contextAccessor.HttpContext.User.Identity.Name).First();

        public void AddVehicle(Vehicle vehicle)
        {
            // A null vehicle skips the add, but SaveChanges still runs.
            if (vehicle != null) UserAccount.Vehicles.Add(vehicle);
            context.SaveChanges();
        }

        public IQueryable<Ride> FoundRides(double startLat, double endLat, double startLng, double endLng, DateTime departure
            , int seats)
        {
            // Both coordinate pairs must match exactly, departure must be at or after the given
            // time, and seats must be at least the count asked for: asking for 2 matches a ride
            // with 3 seats but not one with 1.
            return Rides.Where(ride => ride.EndLat.Equals(endLat)).Where(ride => ride.EndLng.Equals(endLng))
                .Where(ride => ride.StartLat.Equals(startLat)).Where(ride => ride.StartLng.Equals(startLng))
                .Where(ride => ride.Departure >= departure).Where(ride => ride.Seats >= seats);
        }

        public void AddPerson(Person person)
        {
            if (person != null) UserAccount.Persons.Add(person);
            context.SaveChanges();
        }
        
        public void AddAccount(Account account)
        {
            if (account != null)
            {
                // If the name is already stored, the new account is not added or saved.
                if(!context.Accounts.Any(a => a.Name == account.Name))
                    context.Accounts.AddAsync(account);
                context.SaveChanges();
            }
        }

        public void AddEvent(Event e)
        {
            if(e != null)
            {
                context.Events.Add(e);
            }
            context.SaveChanges();
        }

        public IQueryable<Event> SearchEvent()
        {
            return context.Events;
        }

        public void BookRide(Booking booking)
        {
            if (booking != null)
            { 
                // Either collection may be null when it is not loaded, so it is created first;
                // linking both sides keeps the in-memory graph matching what is saved.
                if(booking.Person.Rides == null)
                {
                    booking.Person.Rides = new Collection<Ride>();
                }
                if (booking.Ride.Persons == null)
                {
                    booking.Ride.Persons = new Collection<Person>();
                }
                booking.Person.Rides.Add(booking.Ride);
                booking.Ride.Persons.Add(booking.Person);
                // Each booking takes one seat, and CancelRide gives it back.
                booking.Ride.Seats -= 1;
            }
            context.SaveChanges();
        }

        public IQueryable<Ride> SearchRide()
        {
            return context.Rides;
        }

        public Ride GetRide(int id)
        {
            // Reads the bare set, so persons, transactions and reviews are not loaded; First
            // throws if no ride has the id.
            return context.Rides.Where(ride => ride.RideId == id).First();
        }

        /// <summary>
        /// Removes the link from both sides so the in-memory graph matches what is saved, and gives
        /// back the seat taken at booking.
        /// </summary>
        public void CancelRide(Ride ride, Person person)
        {
            // Only ride is checked, so person must be non-null whenever ride is.
            if (ride != null)
            {
                person.Rides.Remove(ride);
                ride.Persons.Remove(person);
                ride.Seats += 1;
            }
            context.SaveChanges();
        }

        public void AddRide(Ride ride,int vehicleId)
        {
            if (ride != null)
            {
                // Vehicles loads the vehicle's rides so the new ride can be added to them; First
                // throws if no vehicle has vehicleId.
                Vehicle vehicle = this.Vehicles.Where(v => v.VehicleId == vehicleId).First();
                vehicle.Rides.Add(ride);
                
            }
            context.SaveChanges();
        }

        public void Pay(Transaction transaction)
        {
            if(transaction != null)
            {
                context.Transactions.Add(transaction);
            }
            context.SaveChanges();
        }

        public void Review(Review review)
        {
            if (review != null)
            {
                context.Reviews.Add(review);
            }
            context.SaveChanges();
        }

        public LocationBundle GetCoordinatesAndLocation(string searchQuery)
        {
            // Commas become dots, so "59,33" is sent as "59.33".
            searchQuery = searchQuery.Replace(',', '.');
            LocationBundle locationBundle = new LocationBundle();
            using WebClient webClient = new WebClient();
            webClient.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
            webClient.Headers.Add("Referer", "http://www.microsoft.com");
            // The escaped query is appended to the configured MapSearchUrl; DownloadString blocks
            // until it gets an answer and throws WebException when the request fails.
            string response = webClient.DownloadString(configuration["MapSearchUrl"] + "/search.php?q=" + Uri.EscapeDataString(searchQuery) + "&format=jsonv2");

            dynamic searchedLocations = JsonConvert.DeserializeObject(response);
            // An empty JSON array means no match and gives null; otherwise only the first result's
            // name and coordinates are kept.
            if (!searchedLocations.ToString().Equals("[]"))
            {
               
                locationBundle.locationName = searchedLocations[0].display_name;
                locationBundle.lat = searchedLocations[0].lat;
                locationBundle.lng = searchedLocations[0].lon;

                return locationBundle;
            }
            else
            {
                return null;
            }
        }
    }
    
}
