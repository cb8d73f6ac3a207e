using System.ComponentModel.DataAnnotations;

namespace ActivityManage.Models
{
    public class LoginUser
    {
        /// <summary>
        /// An empty value makes ModelState invalid, and Login returns failure without an AD check.
        /// </summary>
        [Required]
        public string AdName { get; set; }

        [Required]
        public string Password { get; set; }
    }
}
