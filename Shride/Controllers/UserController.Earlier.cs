/*
 * Handles the signed-in user's own pages: vehicles, persons, rides, events, the dashboard, ride
 * search, booking and account deletion. Each action passes its form model to repository or
 * userRepository and picks a view by whether the model validated. Ride creation runs in two steps:
 * a "start,end" query is split and each half is turned into a LocationBundle, then a confirmed
 * post builds a Ride from the posted coordinates. DashboardAsync sets repository.UserAccount,
 * which DeleteAccount reads.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Shride.Components;
using Shride.Models;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;
using System.Linq;
using System;

namespace Shride.Controllers
{
    [Authorize]
    public partial class UserController : Controller
    {
        public IActionResult AccountSettings()
        {

            return View() ;
        }
        public ViewResult Persons()
        {
            return View();
        }
        public IActionResult AddNewVehicle(Vehicle vehicle)
        {

            // A valid vehicle is stored and shown on the confirmation view; an invalid one sends
            // the user back to the list.
            if (ModelState.IsValid)
            {
                this.repository.AddVehicle(vehicle);
                return View("VehicleAssigned", vehicle);
            }
            return RedirectToAction("Vehicles");
        }
        public ViewResult Vehicles()
        {

            return View();
        }
        
        public ViewResult VehicleAssigned(Vehicle vehicle)
        {
            return View();
        }
        public IActionResult CreateRide(string userSearchQuery, string confirmStart, string confirmEnd, string startLat, string startLon, string endLat, string endLon , int seats, int vehicleId,int personId, DateTime departure, bool confirm)
        {
            LocationBundle[] bundleArray= new LocationBundle[2];
            if (confirm==true)
            {
                EditModelState(ModelState, ref startLat, ref startLon, ref endLat, ref endLon);
                return View(new Ride() { BundleArray = bundleArray, StartLocation = confirmStart, StartLat = Convert.ToDouble(startLat), StartLon = Convert.ToDouble(startLon), EndLocation = confirmEnd, EndLat = Convert.ToDouble(endLat), EndLon = Convert.ToDouble(endLon), VehicleId=vehicleId, RideOwnerId=personId, Departure=departure, Seats=seats });
            }
            // The query must contain a comma: "Visby,Slite" looks up "Visby" and "Slite". Anything
            // after a second comma is ignored, and a space after the comma stays in the second
            // half.
            if (userSearchQuery!= null && userSearchQuery.Contains(','))
            {
                bundleArray[0] = this.repository.GetCoordinatesAndLocation(userSearchQuery.Split(',')[0]);
                bundleArray[1]= this.repository.GetCoordinatesAndLocation(userSearchQuery.Split(',')[1]);
                
                return View(new Ride() { BundleArray = bundleArray});
            }
           
            return RedirectToAction("Dashboard");
        }    
        public IActionResult CreatedRide(Ride ride)
        {
            // The ride's own VehicleId names the vehicle it is stored with.
            if (ModelState.IsValid)
            {
                this.repository.AddRide(ride, ride.VehicleId);
                return View("DashboardAsync");
            }
            return RedirectToAction("Dashboard");
        }
        public IActionResult CreateEvent(Event e, string userSearchQuery)
        {
            // A search pre-fills a new event with the found place and coordinates; without one,
            // the posted event is shown back.
            if (userSearchQuery != null)
            {
                LocationBundle bundle = this.repository.GetCoordinatesAndLocation(userSearchQuery);
                return View(new Event() { Location=bundle.Location,Latitude=bundle.Latitude, Longitude=bundle.Longitude });
            }
            return View(e);
        }
        public IActionResult CreatedEvent(Event e, string locationName)
        {
            if (ModelState.IsValid)
            {
                // The location name comes from a separate field, so it is copied onto the event
                // before saving.
                e.Location = locationName;
                this.repository.AddEvent(e);
                return View("DashboardAsync");
            }
            return RedirectToAction("Dashboard");
        }
        public IActionResult CreatePerson(Person person)
        {

            if (ModelState.IsValid)
            {
                this.repository.AddPerson(person);
                return View("PersonAssigned", person);
            }
            return View("PersonsAssigned");
        }
        public ViewResult PersonAssigned(Person person)
        {
            return View();
        }
        public async Task<IActionResult> DashboardAsync()
        {
            var identityUser = await this.userRepository.GetUser(this.HttpContext.User.Identity.Name);
           var userId = identityUser.Id;
           // FirstOrDefault gives null when no account has this identity's Id, and that null is
           // passed to the view.
           this.repository.UserAccount = this.repository.Accounts.FirstOrDefault(a => a.AccountIdentityId == userId);
            return View(this.repository.UserAccount);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult DeleteAccount()
        {
            
            this.userRepository.DeleteUser(this.repository.UserAccount);
            return RedirectToAction("Index", "Home");
        }
        
        public IActionResult UserSearchEvent()
        {
            return View();
        }

        public IActionResult UserSearchRide(string start, string end)
        {
            if (start != null)
            {
                // The search terms reach RideSearchResultsViewComponent through its static setter
                // before the dashboard view is shown.
                RideSearchResultsViewComponent.SetSearchQuerys(start, end, this.repository);
                
                return View("DashboardAsync");
            }

            return RedirectToAction("Dashboard");
        }
        public ViewResult BookRide(Booking booking, int id) {
            // The ride id reaches RideDetailViewComponent through its static setter.
            RideDetailViewComponent.SetBooking(id);
            return View();
        }
        public ViewResult BookedRide(Booking booking, int personId) { 
            {
                return View();
            }
        }
        /// <summary>
        /// Each output is the raw posted text of its field up to the first comma, e.g. "18.28,x"
        /// gives "18.28". All four keys must be present in modelState, or reading RawValue fails.
        /// </summary>
        private void EditModelState(ModelStateDictionary modelState, ref string startLat, ref string startLon, ref string endLat, ref string endLon)
        {
            startLat = modelState["StartLat"].RawValue.ToString().Split(",")[0];
            startLon = modelState["StartLon"].RawValue.ToString().Split(",")[0];
            endLat = modelState["EndLat"].RawValue.ToString().Split(",")[0];
            endLon = modelState["EndLon"].RawValue.ToString().Split(",")[0];
        }


    }
}
