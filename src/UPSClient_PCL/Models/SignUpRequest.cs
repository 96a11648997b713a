using System.Linq;
using Newtonsoft.Json;

namespace UPSClient_PCL.Models
{
    /// <summary>
    /// Input object for the API
    /// </summary>
    public class SignUpRequest
    {
        /// <summary>
        /// Both Email and Password go out in plain JSON to the SignUp endpoint.
        /// </summary>
        public string Email { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// The community (app or service name) from where the user is coming from.
        /// </summary>
        public string ApplicationReferral { get; set; }

        /// <summary>
        /// Specify if activation and welcome emails need to be sent after the registration.
        /// </summary>
        public bool SendMails { get; set; }

        /// <summary>
        /// Is your application id
        /// </summary>
        [JsonProperty("AppSecret")]
        private string _appSecret = "YOUR_APP_SECRET";
    }
}
