using System.Collections.Generic;

namespace Shride.Models
{
    public class Account
    {
        public int AccountId { get; set; }
        public string Name { get; set; }
        public ICollection<Person> Persons { get; set; }
        public ICollection<Event> Events { get; set; }
        // A list, so that CreateRide can index it.
        public List<Vehicle> Vehicles { get; set; }
    }
}
