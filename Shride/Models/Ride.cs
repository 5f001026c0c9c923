/*
 * A ride from a named start to a named end, with coordinates in degrees, a departure time and free
 * seats, driven in one vehicle and linked to persons, transactions and reviews.
 */
using System;
using System.Collections.Generic;

namespace Shride.Models
{
    public class Ride
    {
        public int RideId { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public double StartLat { get; set; }
        public double StartLng { get; set; }
        public double EndLat { get; set; }
        public double EndLng { get; set; }
        public DateTime Departure { get; set; }
        public int Seats { get; set; }
        public Vehicle Vehicle { get; set; }
        public ICollection<Person> Persons { get; set; }
        public ICollection<Transaction> Transactions { get; set; }
        public ICollection<Review> Reviews { get; set; }
    }
}
