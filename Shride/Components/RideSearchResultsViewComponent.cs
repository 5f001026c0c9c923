/*
 * Renders the repository's ride search results and owns the static flag that
 * RideDetailViewComponent reads and clears.
 */
using Microsoft.AspNetCore.Mvc;
using Shride.Models;


namespace Shride.Components
{
    public partial class RideSearchResultsViewComponent : ViewComponent
    {
        private IRideRepository repository;
        /// <summary>
        /// Being static, one value is shared across all requests and component instances.
        /// </summary>
        public static bool BookingValidation;

        public RideSearchResultsViewComponent(IRideRepository repo)
        {
            repository = repo;
        }

        public IViewComponentResult Invoke()
        {

            return View("RideSearchResults", new RideOverviewModel() { Rides = this.repository.SearchRide(), ViewComponentShowsRides = true });
        }
    }
    
}
