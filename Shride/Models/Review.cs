/*
 * A review identified only by its key; rides hold a collection of these.
 */
namespace Shride.Models
{
    public class Review
    {
        public int ReviewId { get; set; }
    }
}
