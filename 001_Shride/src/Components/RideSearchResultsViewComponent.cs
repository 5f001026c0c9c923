using Microsoft.AspNetCore.Mvc;
using Shride.Models;


namespace Shride.Components
{
    public partial class RideSearchResultsViewComponent : ViewComponent
    {

        public IViewComponentResult Invoke()
        {

            return View("RideSearchResults", new RideOverviewModel() { Rides = this.repository.SearchRide(), ViewComponentShowsRides = true });
        }
    }
    
}
