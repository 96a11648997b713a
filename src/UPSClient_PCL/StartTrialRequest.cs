/*
 * JSON body posted to start a trial: account email, token and product name.
 */
namespace UPSClient_PCL
{
    public class StartTrialRequest
    {
        public string Email { get; set; }

        public string Token { get; set; }

        public string Product { get; set; }
    }
}
