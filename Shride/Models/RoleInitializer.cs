/*
 * Makes sure the four roles Adult, Child, Business and Admin exist in the Identity store, creating
 * only the ones that are missing, so it can run at every start. The service provider must supply a
 * RoleManager<IdentityRole>, since GetRequiredService throws otherwise.
 */
using System;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;

namespace Shride.Models
{
    public class RoleInitializer
    {
        public static async Task EnsurePopulated(IServiceProvider service)
        {
            RoleManager<IdentityRole> roleManager =
            service.GetRequiredService<RoleManager<IdentityRole>>();
            await CreateRoles(roleManager);
        }
        private static async Task CreateRoles(RoleManager<IdentityRole> rMgr)
        {
            // Each role is checked and created in turn, and both calls finish before the next
            // role.
            if (!await rMgr.RoleExistsAsync("Adult"))
            {
                await rMgr.CreateAsync(new IdentityRole("Adult"));
            }
            if (!await rMgr.RoleExistsAsync("Child"))
            {
                await rMgr.CreateAsync(new IdentityRole("Child"));
            }
            if (!await rMgr.RoleExistsAsync("Business"))
            {
                await rMgr.CreateAsync(new IdentityRole("Business"));
            }
            if (!await rMgr.RoleExistsAsync("Admin"))
            {
                await rMgr.CreateAsync(new IdentityRole("Admin"));
            }

        }
    }
}
