/*
 * A traveller with a name and birth date, linked to the rides they share.
 */
using System;
using System.Collections.Generic;

namespace Shride.Models
{
    public class Person
    {
        public int PersonId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime BirthDate { get; set; }
        public ICollection<Ride> Rides { get; set; }
    }
}
