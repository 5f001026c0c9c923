/*
 * Renders a booking view for one ride, choosing between two views by a static flag it shares with
 * RideSearchResultsViewComponent.
 */
using Microsoft.AspNetCore.Mvc;
using Shride.Models;

namespace Shride.Components
{
    public partial class RideDetailViewComponent : ViewComponent
    {
        private IRideRepository repository;

        public RideDetailViewComponent(IRideRepository repo)
        {
            repository = repo;
        }

        public IViewComponentResult Invoke(int id)
        {
            if (RideSearchResultsViewComponent.BookingValidation == true)
            {
                Ride ride = this.repository.GetRide(id);
                // Clearing the flag makes it one-shot, so the next call renders BookedRide with
                // one seat unless the flag is set again.
                RideSearchResultsViewComponent.BookingValidation = false;
                return View("Bookride", new Booking() { RideId = id, SeatsBooked = ride.Seats });
            }
            return View("BookedRide", new Booking() { RideId = id, SeatsBooked = 1 });
        }
    }
}
