/*
 * Entity Framework Core context over the ride data, where each DbSet maps one model to a table.
 * Program.cs points it at an SQLite database named by the "Rides" connection string.
 */
using Microsoft.EntityFrameworkCore;

namespace Shride.Models
{
    public class RideDbContext : DbContext
    {
        public RideDbContext(DbContextOptions<RideDbContext> options) : base(options)
        { }

        public DbSet<Account> Accounts { get; set; }
        public DbSet<Event> Events { get; set; }
        public DbSet<Person> Persons { get; set; }
        public DbSet<Review> Reviews { get; set; }
        public DbSet<Ride> Rides { get; set; }
        public DbSet<Transaction> Transactions { get; set; }
        public DbSet<Vehicle> Vehicles { get; set; }
    }
}
