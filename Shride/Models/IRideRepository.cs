/*
 * Declares the data-access contract that the view components are built against: a queryable
 * collection for each entity, the current user's account, and operations to add, search, book,
 * cancel, pay, review and geocode.
 */
using System.Linq;

namespace Shride.Models
{
    public interface IRideRepository
    {
        public IQueryable<Account> Accounts { get; }
        public IQueryable<Event> Events{ get; }
        public IQueryable<Person> Persons { get; } 
        public IQueryable<Review> Reviews { get; }
        public IQueryable<Ride> Rides { get; }
        public IQueryable<Transaction> Transactions { get; }
        public IQueryable<Vehicle> Vehicles { get; }
        public Account UserAccount { get; }

        public void AddPerson(Person person);
        public void AddAccount(Account account);
        public void AddVehicle(Vehicle vehicle);
        public void AddEvent(Event e);
        public IQueryable<Event> SearchEvent();
        public void AddRide(Ride ride, int vehicleId);
        /// <summary>
        /// It takes no criteria, and RideSearchResultsViewComponent shows whatever it returns.
        /// </summary>
        public IQueryable<Ride> SearchRide();
        /// <summary>
        /// RideDetailViewComponent reads Seats from the returned ride when the booking flag is set.
        /// </summary>
        public Ride GetRide(int id);
        public void BookRide(Booking booking);
        public void CancelRide(Ride ride, Person person);
        public void Pay(Transaction transaction);
        public void Review(Review review);
        public LocationBundle GetCoordinatesAndLocation(string searchQuery);
    }
}
