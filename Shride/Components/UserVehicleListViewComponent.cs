/*
 * Renders every vehicle that the repository's Vehicles property returns in the VehicleList view,
 * with ViewComponentShowsVehicles set to true on the model.
 */
using Microsoft.AspNetCore.Mvc;
using Shride.Models;

namespace Shride.Components
{
    public partial class UserVehicleListViewComponent : ViewComponent
    {
        private IRideRepository repository;

        public UserVehicleListViewComponent(IRideRepository repo)
        {
            repository = repo;
        }

        public IViewComponentResult Invoke()
        {
            return View("VehicleList", new VehicleOverviewModel() { Vehicles=this.repository.Vehicles, ViewComponentShowsVehicles = true });
        }
    }
}
