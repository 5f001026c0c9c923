/*
 * Four gender values; Unknown is first, so it is the default.
 */
namespace Shride.Models
{
    public enum Gender
    {
        Unknown, 
        Man, 
        Woman, 
        Other
    }
}
