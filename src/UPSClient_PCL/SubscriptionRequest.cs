/*
 * JSON body posted for subscription details: only the account email and token.
 */
namespace UPSClient_PCL
{
    public class SubscriptionRequest
    {
        public string Email { get; set; }

        public string Token { get; set; }
    }
}
