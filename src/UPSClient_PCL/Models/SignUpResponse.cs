using System.Collections.Generic;
using System.Linq;

namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Output object for the API. 
    /// </summary>
    public class SignUpResponse
    {
        /// <summary>
        /// The email used as the user name
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// The drive token to be used by the applications that use the API to let the user into.
        /// This token do not grant access to websites that request a username and password to access.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// A list of strings containing errors from the signup.
        /// </summary>
        public List<string> Errors { get; set; } = new List<string>();
    }
}
