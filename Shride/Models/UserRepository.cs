/*
 * Reads, adds and removes Identity users by user name directly through UserDbContext. CreateUser
 * and DeleteUser both find the user first with GetUser, which gives null when no name matches.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;

namespace Shride.Models
{
    public class UserRepository : IUserRepository
    {
        private UserDbContext context;

        public UserRepository(UserDbContext ctx)
        {
            context = ctx;
        }

        public async Task<IdentityUser> GetUser(string name)
        {
            return await context.Users.FirstOrDefaultAsync(u => u.UserName == name);
        }

        public async Task CreateUser(User newUser)
        {
            IdentityUser user = await GetUser(newUser.Name);
            if (user == null)
            {
                // Only the user name is set and no password is given; a name that is already
                // present leaves the store unchanged.
                user = new IdentityUser(newUser.Name);
                await context.Users.AddAsync(user);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Removes the Identity user whose name is the account's.
        /// </summary>
        public async Task DeleteUser(Account account)
        {
            IdentityUser user = await GetUser(account.Name);
            // When no user has the name, GetUser gives null and Remove throws
            // ArgumentNullException.
            context.Users.Remove(user);
            await context.SaveChangesAsync();
        }
    }
}
