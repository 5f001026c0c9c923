/*
 * Renders the signed-in user's account pages (settings, event creation, dashboard and account
 * deletion), each by returning its default view with no model; the Authorize attribute on the
 * class turns away anonymous requests to all four.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Shride.Models;

namespace Shride.Controllers
{
    [Authorize]
    public class AccountController : Controller
    {
        private IRideRepository repository;

        public AccountController(IRideRepository repo)
        {
            repository = repo;
        }

        public IActionResult AccountSettings()
        {
            return View();
        }

        public IActionResult CreateEvent()
        {
            return View();
        }

        public IActionResult Dashboard()
        {
            return View();
        }

        public IActionResult DeleteAccount()
        {
            return View();
        }
    }
}
