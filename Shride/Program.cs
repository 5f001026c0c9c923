/*
 * Sets up the Shride web app: MVC, SQLite contexts for rides and for users, ASP.NET Core Identity
 * over the user store, cookie login, scoped repositories and session. It then creates both
 * databases, seeds roles and users, and serves requests.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Shride.Models;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllersWithViews();
builder.Services.AddDbContext<RideDbContext>(options =>
    options.UseSqlite(builder.Configuration.GetConnectionString("Rides")));
builder.Services.AddDbContext<UserDbContext>(options =>
    options.UseSqlite(builder.Configuration.GetConnectionString("Users")));
// The seeded test passwords have no symbol.
builder.Services.AddIdentity<IdentityUser, IdentityRole>(options =>
    options.Password.RequireNonAlphanumeric = false)
    .AddEntityFrameworkStores<UserDbContext>();
// [Authorize] actions send anonymous visitors here.
builder.Services.ConfigureApplicationCookie(options => options.LoginPath = "/Home/Login");
builder.Services.AddScoped<IRideRepository, RideRepository>();
builder.Services.AddScoped<IUserRepository, UserRepository>();
builder.Services.AddHttpContextAccessor();
builder.Services.AddSession();

var app = builder.Build();

// The contexts are scoped services, so seeding takes them from a scope made for the purpose.
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<RideDbContext>().Database.EnsureCreated();
    scope.ServiceProvider.GetRequiredService<UserDbContext>().Database.EnsureCreated();
    await RoleInitializer.EnsurePopulated(scope.ServiceProvider);
    await UserInitializer.EnsurePopulated(scope.ServiceProvider);
}

// The controllers read and write decimal numbers the Swedish way.
app.UseRequestLocalization("sv-SE");
// Session must be in place before the controllers, which hand form data between steps through it.
app.UseSession();
// Authentication runs before authorization so that [Authorize] sees the cookie's user.
app.UseAuthentication();
app.UseAuthorization();
app.MapDefaultControllerRoute();

app.Run();
