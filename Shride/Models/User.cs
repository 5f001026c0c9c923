using System.ComponentModel.DataAnnotations;

namespace Shride.Models
{
    public class User
    {
        public string Name { get; set; }
        // An empty password reaches Identity as "", which refuses it, rather than as null.
        [DisplayFormat(ConvertEmptyStringToNull = false)]
        public string Password { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string ReturnUrl { get; set; }
        public string UserName { get; set; }
    }
}
