/*
 * A ride query handed to a view, with a flag for whether rides are shown.
 */
using System.Linq;

namespace Shride.Models
{
    public class RideOverviewModel
    {
        public IQueryable<Ride> Rides { get; set; }
        public bool ViewComponentShowsRides { get; set; }
    }
}
