/*
 * A vehicle query handed to a view, with a flag for whether vehicles are shown.
 */
using System.Linq;

namespace Shride.Models
{
    public class VehicleOverviewModel
    {
        public IQueryable<Vehicle> Vehicles { get; set; }
        public bool ViewComponentShowsVehicles { get; set; }
    }
}
