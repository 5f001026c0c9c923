/*
 * Gives the Identity user, role and claim tables through IdentityDbContext and adds no sets of its
 * own.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;

namespace Shride.Models
{
    public class UserDbContext : IdentityDbContext<IdentityUser>
    {

        public UserDbContext(DbContextOptions<UserDbContext> options) : base(options)
        { }
    }
}
