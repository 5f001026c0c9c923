/*
 * Serves the public pages, registration, login, logout and the ride and event searches.
 * Registration makes an Identity user from the posted User form, sets its email and phone, then
 * stores the posted Account in the ride repository. Login finds the user by name, clears any
 * current sign-in and checks the password through the sign-in manager. The class demands
 * authentication, so Logout is the only action closed to anonymous callers.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Shride.Models;
using System;
using System.Linq;

namespace Shride.Controllers
{
    [Authorize]
    public class HomeController : Controller
    {
        private IRideRepository repository;
        private IUserRepository userRepository;
        private UserManager<IdentityUser> userManager;
        private SignInManager<IdentityUser> signInManager;

        public HomeController(
        IRideRepository repo, 
        IUserRepository userRepo, 
        UserManager<IdentityUser> uMgr,
        SignInManager<IdentityUser> sMgr)
        {
            repository = repo;
            userRepository = userRepo;
            userManager = uMgr;
            signInManager = sMgr;
        }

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
            return View(user);
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        public async Task<ViewResult> AccountCreated(User userInput, Account account)
        {
            // If model binding left userInput null, no user is made and the view still receives
            // the posted account.
            if (userInput != null)
            {
                IdentityUser user = new IdentityUser(userInput.Name);
                // CreateAsync applies Identity's user-name and password rules, and a refused user
                // is not stored.
                IdentityResult result = await userManager.CreateAsync(user, userInput.Password);
                if (result.Succeeded){
                   await userManager.SetEmailAsync(user, userInput.Email);
                   await userManager.SetPhoneNumberAsync(user, userInput.Phone);

                    // The Account is saved only after the Identity user exists, so a refused
                    // registration adds nothing to the repository.
                    repository.AddAccount(account);
                }
                else
                {
                    // A refused user is shown the form again.
                    return View("CreateUser", userInput);
                }
            }
            return View(account);
        }

        [AllowAnonymous]
        public IActionResult Contact()
        {
            return View();
        }

        [AllowAnonymous]
        public ViewResult Login(string returnUrl)
        {
            return View(new User { ReturnUrl = returnUrl });
        }

        [HttpPost]
        [AllowAnonymous]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Login(User user)
        {
            // A missing name skips the lookup, and this and every later failure fall through to
            // the same error below.
            var currentUser = user.Name == null ? null : await userManager.FindByNameAsync(user.Name);
                if (currentUser != null)
                {
                    if (ModelState.IsValid)
                    {
                        if (currentUser != null)
                        {
                            Console.WriteLine("If-satsen funkar");
                            // Clearing any existing sign-in first keeps a previous user's cookie
                            // from outliving the new login.
                            await signInManager.SignOutAsync();
                            // The two false arguments make the cookie non-persistent and keep
                            // failed attempts from counting toward lockout.
                            if ((await signInManager.PasswordSignInAsync(currentUser, user.Password,
                            false, false)).Succeeded)
                            {
                                Console.WriteLine("Loggades in");
                                return Redirect("/User/Dashboard");
                            }
                        }
                    }
                }
            // One message covers an unknown name, an invalid model or a wrong password, so the
            // form does not reveal which check failed.
            ModelState.AddModelError("", "Incorrect");
            return View(user);
        }

        public async Task<IActionResult> Logout(string returnUrl = "/")
        {
            await signInManager.SignOutAsync();
            if (!Url.IsLocalUrl(returnUrl))
            {
                returnUrl = "/";
            }
            return LocalRedirect(returnUrl);
        }

        [AllowAnonymous]
        public IActionResult SearchEvent()
        {
            return View(repository.SearchEvent());
        }

        [AllowAnonymous]
        public IActionResult SearchRide()
        {
            return View(repository.SearchRide());
        }
    }
}
