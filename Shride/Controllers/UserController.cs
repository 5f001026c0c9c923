/*
 * Serves pages for a signed-in user's account: it reads the account's persons and vehicles from
 * the ride repository, and stores posted vehicles through that same repository.
 */
using Microsoft.AspNetCore.Mvc;
using Shride.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;

namespace Shride.Controllers
{
    [Authorize]
    public partial class UserController : Controller
    {
        /// <summary>
        /// Persons and Vehicles read the current account from this repository, and VehicleAssigned
        /// writes to it.
        /// </summary>
        private IRideRepository repository;
        private IUserRepository userRepository;
        private IConfiguration configuration;
        public UserController(IRideRepository repo, IUserRepository userRepo, IConfiguration config)
        {
            repository = repo;
            userRepository = userRepo;
            configuration = config;
        }

        public IActionResult AccountSettings()
        {
            return View();
        }

        public ViewResult Persons()
        {
            return View(repository.UserAccount.Persons);
        }

        /// <summary>
        /// Renders the vehicle form prefilled with any vehicle values bound from the request.
        /// </summary>
        public IActionResult AddNewVehicle(Vehicle vehicle)
        {
            return View(vehicle);
        }

        public ViewResult Vehicles()
        {
            return View(repository.UserAccount.Vehicles);
        }

        /// <summary>
        /// Only POSTs with a valid antiforgery token reach this action; the vehicle is stored
        /// before the same object is rendered as confirmation.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ViewResult VehicleAssigned(Vehicle vehicle)
        {
            repository.AddVehicle(vehicle);
            return View(vehicle);
        }
    }
}
