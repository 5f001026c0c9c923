/*
 * Serves the public pages and the account entry points. Sign-up stores a new user through
 * userRepository. Login checks the typed password against the stored Identity hash and, on
 * success, issues an authentication cookie; logout clears that cookie. The class-level [Authorize]
 * is lifted by [AllowAnonymous] on every action except Logout, so only a signed-in user reaches
 * Logout and others are sent to the login path set in Program.cs.
 */
using Shride.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using System.Security.Principal;
using Microsoft.AspNetCore.Identity;

namespace Shride.Controllers
{
    [Authorize]
    public partial class HomeController : Controller
    {
        [AllowAnonymous]
        public IActionResult Index()
        {
            return View();
        }
        [AllowAnonymous]
        public IActionResult About()
        {
            return View();
        }
        [AllowAnonymous]
        public ViewResult CreateUser(User user)
        {
            return View("AccountCreated");
        }

        [AllowAnonymous]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ViewResult> AccountCreated(User userInput, Account account)
        {
            // Only a form that passed validation is stored; otherwise the CreateUser view is shown
            // again.
            if (ModelState.IsValid)
            {
                await this.userRepository.CreateUser(userInput);
                return View(userInput);
            }
            return View("CreateUser");
        }
        [AllowAnonymous]
        public IActionResult Contact()
        {
            return View();
        }

        [AllowAnonymous]
        public ViewResult Login(string returnUrl)
        {
            ViewBag.returnUrl = returnUrl;
            return View(new User());
        }

        [AllowAnonymous]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Login(User user)
        {
            if (ModelState.IsValid)
            {
                var userCheck = await this.userRepository.GetUser(user.Name);
                // Only Failed is rejected, so both Success and SuccessRehashNeeded let the user
                // in. An unknown name, or a user with no stored hash, also fails and falls through
                // to show the form again.
                if (user != null && userCheck != null && userCheck.PasswordHash != null && user.Password != null
                    && new PasswordHasher<IdentityUser>().VerifyHashedPassword(userCheck, userCheck.PasswordHash, user.Password) != PasswordVerificationResult.Failed)
                {
                    // The identity carries only the typed name, which DashboardAsync in
                    // UserController later reads through User.Identity.Name to find the account.
                    var claims = new List<Claim>
                    {
                        new Claim(ClaimTypes.Name, user.Name)
                    };

                    string scheme = CookieAuthenticationDefaults.AuthenticationScheme;

                    var claimsPrincipal = new ClaimsPrincipal(new ClaimsIdentity(claims, scheme));

                    await HttpContext.SignInAsync(scheme, claimsPrincipal);

                    return Redirect("/Home/index");
                }

            }
            return View(user);
        }

        public async Task<IActionResult> Logout(string returnUrl = "/")
        {
            await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            // A returnUrl that is not local, such as an absolute link to another host, is replaced
            // by "/", so LocalRedirect never throws on it.
            return LocalRedirect(Url.IsLocalUrl(returnUrl) ? returnUrl : "/");
        }

        [AllowAnonymous]
        public IActionResult SearchEvent()
        {
            return View();
        }
        [AllowAnonymous]
        public IActionResult SearchRide()
        {
            return View();
        }
    }
}
