using Microsoft.AspNetCore.Identity;
using System.Threading.Tasks;

namespace Shride.Models
{
    public interface IUserRepository
    {
        public Task<IdentityUser> GetUser(string name);
        public Task CreateUser(User newUser);
    }
}
