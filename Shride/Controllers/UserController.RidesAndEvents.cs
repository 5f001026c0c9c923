/*
 * Finishes the multi-step forms by carrying data between requests in session as JSON. CreateRide
 * leaves "r", "p" and "v" for CreatedRide, CreateEvent leaves "ev" for CreatedEvent, and BookRide
 * leaves "id" for BookedRide. Each finishing action replaces the posted model with the session
 * copy and, where that copy can be missing, sends the user back to the start step. Persons come
 * from repository.UserAccount.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Shride.Infrastructure;
using Shride.Models;
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Shride.Controllers
{
    public partial class UserController : Controller
    {
        public IActionResult CreatedRide(Ride ride)
        {
            ride = HttpContext.Session.GetJson<Ride>("r");
            if (ride == null)
            {
                return RedirectToAction("CreateRide");
            }
            int personId = HttpContext.Session.GetJson<int>("p");
            int vehicleId = HttpContext.Session.GetJson<int>("v");

            // The coordinates are sent as "lat lng" text to the place lookup, and the place name
            // found becomes the ride's Start and End.
            ViewBag.start = repository.GetCoordinatesAndLocation(ride.StartLat.ToString() + " " + ride.StartLng.ToString()).locationName;
            ride.Start = ViewBag.start;

            ViewBag.end = repository.GetCoordinatesAndLocation(ride.EndLat.ToString() + " " + ride.EndLng.ToString()).locationName;
            ride.End = ViewBag.end;
            

            Booking booking = new Booking();
            // personId must match one of the account's persons, or First throws
            // InvalidOperationException; that person becomes the ride's first booking.
            booking.Person = repository.UserAccount.Persons.Where(person => person.PersonId == personId).First();
            repository.AddRide(ride, vehicleId);
            booking.Ride = ride;
            repository.BookRide(booking);
            // Only the ride is cleared, so reloading this page sends the user back to CreateRide
            // instead of storing the ride twice.
            HttpContext.Session.Remove("r");

            ViewBag.driver = booking.Person.FirstName + " " + booking.Person.LastName;
            ViewBag.vehicle = booking.Ride.Vehicle.RegNr;
            return View(ride);
        }
        public IActionResult CreateEvent(Event e, string userSearchQuery)
        {
            ViewBag.locationName = "Sök efter plats";

            if (ViewBag.userSearchQuery == null && userSearchQuery != null)
            {
                ViewBag.userSearchQuery = userSearchQuery;
                var locationBundle = repository.GetCoordinatesAndLocation(userSearchQuery);
                // A found place's coordinates go into session for CreatedEvent; a miss stores
                // nothing and shows a retry message.
                if (locationBundle != null)
                {
                    ViewBag.locationName = locationBundle.locationName;
                    e.LocationLat = locationBundle.lat;
                    e.LocationLng = locationBundle.lng;
                    HttpContext.Session.SetJson("ev", e);
                }
                else
                {
                    ViewBag.locationName = "Kunde ej hitta plats, försök igen.";
                }
            }
            return View(e);
        }
        public IActionResult CreatedEvent(Event e, string locationName)
        {
            e = HttpContext.Session.GetJson<Event>("ev");
            if (e == null)
            {
                return RedirectToAction("CreateEvent");
            }
            // The event is tied to the current account before saving; locationName is only echoed
            // to the view.
            e.AccountId = repository.UserAccount.AccountId;
            repository.AddEvent(e);

            ViewBag.location = locationName;
            return View(e);
        }
        public IActionResult CreatePerson(Person person)
        {
            // Today's date is the form's starting birth date.
            person.BirthDate = DateTime.Today;
            return View(person);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ViewResult PersonAssigned(Person person)
        {
            if (person != null)
            {
                repository.AddPerson(person);
            }

            return View(person);
        }
        public async Task<IActionResult> DashboardAsync()
        {
            var currentUser = await userRepository.GetUser(User.Identity.Name);

            // Only name, email and phone are copied from the Identity user into the view model.
            var user = new User();
            user.UserName = currentUser.UserName;
            user.Email = currentUser.Email;
            user.Phone = currentUser.PhoneNumber;
            return View(user);
        }
        public IActionResult DeleteAccount()
        {

            return View();
        }
        /// <summary>
        /// [ActionName] puts this POST on the same URL as the GET confirmation page. Afterwards
        /// Home/Logout signs the user out and lands on "/".
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [ActionName("DeleteAccount")]
        public async Task<IActionResult> DeleteAccountConfirmed()
        {
            await userRepository.DeleteUser(repository.UserAccount);
            return RedirectToAction("Logout", "Home");
        }
        public IActionResult UserSearchEvent()
        {
            return View(repository.SearchEvent());
        }
        public IActionResult UserSearchRide(string start, string end)
        {
            // Both ends are looked up only when both are given; the page lists
            // repository.SearchRide() either way.
            if(start != null && end != null)
            {
                repository.GetCoordinatesAndLocation(start);
                repository.GetCoordinatesAndLocation(end);
            }

            return View(repository.SearchRide());
        }

        public ViewResult BookRide(Booking booking, int id)
        {
            ViewBag.Id = id;
            ViewBag.ListOfPersons = repository.UserAccount.Persons;
            // BookedRide reads this ride id back from session rather than from its own parameters.
            HttpContext.Session.SetJson("id", id);
            return View(booking);
        }
        public ViewResult BookedRide(Booking booking, int personId)
        {
            int id = HttpContext.Session.GetJson<int>("id");

            // Both First calls throw if the ride id or personId has no match.
            booking.Ride = repository.Rides.Where(r => r.RideId == id).First();
            booking.Person = repository.UserAccount.Persons.Where(person => person.PersonId == personId).First();
            repository.BookRide(booking);
            return View(booking);
        }
    }
}
