/*
 * Seeds six fixed user accounts through UserManager, taken from the service provider passed in.
 * Each user is looked up by email first and created only if absent, so running it again creates
 * nothing new. Passwords go through CreateAsync, which hashes them before storing.
 */
using System;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace Shride.Models
{
    public class UserInitializer
    {
        public static async Task
        EnsurePopulated(IServiceProvider service)
        {

            // GetRequiredService throws InvalidOperationException if UserManager<IdentityUser> is
            // not registered.
            UserManager<IdentityUser> userManager =
            service.GetRequiredService<UserManager<IdentityUser>>();
            await CreateUsers(userManager);
        }
        private static async Task CreateUsers(UserManager<IdentityUser> uMgr)
        {
            // The lookup is by email, not user name, so a stored user with the same name but
            // another email is not found here and CreateAsync is tried again.
            if (await uMgr.FindByEmailAsync("test-passenger@mail.example") == null)
            {
                IdentityUser user = new IdentityUser("Passenger") { Email = "test-passenger@mail.example" };
                // The constructor sets the user name and the initializer sets the email, so both
                // are in place before CreateAsync stores the user.
                await uMgr.CreateAsync(user, "ettStarktLösenord1");
            }
            if (await uMgr.FindByEmailAsync("test-arranger@mail.example") == null)
            {
                IdentityUser user = new IdentityUser("Arranger") { Email = "test-arranger@mail.example" };
                await uMgr.CreateAsync(user, "ettStarktLösenord2");
            }
            if (await uMgr.FindByEmailAsync("rod@mail.example") == null)
            {
                IdentityUser user = new IdentityUser("rod") { Email = "rod@mail.example" };
                await uMgr.CreateAsync(user, "ettStarktLösenord1");
            }
            if (await uMgr.FindByEmailAsync("orange@mail.example") == null)
            {
                IdentityUser user = new IdentityUser("orange") { Email = "orange@mail.example" };
                await uMgr.CreateAsync(user, "ettStarktLösenord1");
            }
            if (await uMgr.FindByEmailAsync("yellow@mail.example") == null)
            {
                IdentityUser user = new IdentityUser("yellow") { Email = "yellow@mail.example" };
                await uMgr.CreateAsync(user, "ettStarktLösenord1");
            }
            if (await uMgr.FindByEmailAsync("green@mail.example") == null)
            {
                IdentityUser user = new IdentityUser("green") { Email = "green@mail.example" };
                await uMgr.CreateAsync(user, "ettStarktLösenord1");
            }
        }




    }

}
