using Microsoft.AspNetCore.Mvc;
using Shride.Models;

namespace Shride.Components
{
    public partial class UserVehicleListViewComponent : ViewComponent
    {
        public IViewComponentResult Invoke()
        {
            return View("VehicleList", new VehicleOverviewModel() { Vehicles=this.repository.Vehicles, ViewComponentShowsVehicles = true });
        }
    }
}
