/*
 * Declares asynchronous user operations: lookup by name returns an Identity user, while creation
 * takes a User and deletion takes an Account.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;


namespace Shride.Models
{
    public interface IUserRepository
    {
        public Task<IdentityUser> GetUser(string name);
        public Task CreateUser(User newUser);
        public Task DeleteUser(Account account);
    }
}
