/*
 * JSON body posted to add a store subscription: account email and token, a receipt string, and its
 * source.
 */
namespace UPSClient_PCL.Models
{
    public class AddStoreSubscriptionRequest
    {
        public string Email { get; set; }

        public string Token { get; set; }

        public string Receipt { get; set; }

        public string From { get; set; }
    }
}
