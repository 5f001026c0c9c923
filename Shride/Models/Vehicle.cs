/*
 * A vehicle with its RegNr and seat count, linked to the rides it drives.
 */
using System.Collections.Generic;

namespace Shride.Models
{
    public class Vehicle
    {
        public int VehicleId { get; set; }
        public string RegNr { get; set; }
        public int Seats { get; set; }
        public ICollection<Ride> Rides { get; set; }
    }
}
