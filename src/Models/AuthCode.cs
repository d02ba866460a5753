/*
 * View model holding one authorization code string, marked required for validation.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace asp.net.Models
{
    public class AuthCode
    {
        [Required]
        public string Code { get; set;}
    }
}
