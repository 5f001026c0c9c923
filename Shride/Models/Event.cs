/*
 * An event at a latitude and longitude, owned by an account and linked to rides.
 */
using System.Collections.Generic;

namespace Shride.Models
{
    public class Event
    {
        public int EventId { get; set; }
        public int AccountId { get; set; }
        public double LocationLat { get; set; }
        public double LocationLng { get; set; }
        public ICollection<Ride> Rides { get; set; }
    }
}
