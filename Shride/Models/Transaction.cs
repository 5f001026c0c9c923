/*
 * A transaction identified only by its key; rides hold a collection of these.
 */
namespace Shride.Models
{
    public class Transaction
    {
        public int TransactionId { get; set; }
    }
}
