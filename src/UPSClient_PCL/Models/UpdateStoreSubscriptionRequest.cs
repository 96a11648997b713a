/*
 * JSON body posted to update a store subscription: account email and token, a receipt string, and
 * its source.
 */
namespace UPSClient_PCL.Models
{
    public class UpdateStoreSubscriptionRequest
    {
        public string Email { get; set; }

        public string Token { get; set; }

        public string Receipt { get; set; }

        public string From { get; set; }
    }
}
