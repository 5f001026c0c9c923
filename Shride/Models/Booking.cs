/*
 * Links one person to one ride, with the number of seats booked.
 */
namespace Shride.Models
{
    public class Booking
    {
        public Person Person { get; set; }
        public Ride Ride { get; set; }
        public int RideId { get; set; }
        public int SeatsBooked { get; set; }
    }
}
