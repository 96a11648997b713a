using System;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using UPSClient_PCL.Models;

namespace UPSClient_PCL
{
    /// <summary>
    /// Reads subscription details and records app-store receipts. The URL and timeout rules are the
    /// same as in MembersClient.
    /// </summary>
    public class SubscriptionClient
    {
        private const string GetSubscriptionDetailsPath = "Subscription/GetSubscriptionDetails";
        private const string AddStoreSubscriptionPath = "Subscription/AddStoreSubscription";
        private const string UpdateStoreSubscriptionPath = "Subscription/UpdateStoreSubscription";

        private int _timeOutInSeconds;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="apiUrl">
        /// Optional parameter for the Api Url.
        /// </param>
        public SubscriptionClient (string apiUrl = null, int timeOutInSeconds = 0)
        {
            // A null apiUrl keeps the default. Any other value is normalized to end with "/".
            if(apiUrl != null)
            {
                this._apiUrl = apiUrl;

                if(!this._apiUrl.EndsWith("/", StringComparison.Ordinal))
                    this._apiUrl += "/";
            }

            // Zero or negative leaves HttpClient's default timeout in place.
            this._timeOutInSeconds = timeOutInSeconds;
        }

        // The API Url
        private readonly string _apiUrl = "https://www.service-host.example/ups/api/";

        /// <summary>
        /// Get the subscription type, validity and other information.
        /// </summary>
        /// <param name="request">
        /// Containing information on the account.
        /// </param>
        /// <returns>
        /// Return an object containing information on the subscription.
        /// Returns null if it fails for some reason.
        /// </returns>
        public SubscriptionResponse GetSubscriptionInfo (SubscriptionRequest request)
        {
            using (var wb = new HttpClient())
            {
                var json = JsonConvert.SerializeObject(request);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                if (this._timeOutInSeconds > 0)
                    wb.Timeout = new TimeSpan(0, 0, this._timeOutInSeconds);

                // The JSON body carries the account email and token.
                var responseContent = wb.PostAsync(this._apiUrl + GetSubscriptionDetailsPath, content).Result;

                if (responseContent != null)
                {
                    if (responseContent.IsSuccessStatusCode)
                    {
                        // Fields missing from the reply keep their defaults, e.g. IsTrial false
                        // and the dates null.
                        var sub = JsonConvert.DeserializeObject<SubscriptionResponse> (responseContent.Content.ReadAsStringAsync().Result);
                        return sub;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Creates a new store subscription in the database.
        /// </summary>
        /// <param name="request">Contains all subscription information.</param>
        /// <returns>false in case of an error or the subscription already exists.</returns>
        public bool AddStoreSubscription (AddStoreSubscriptionRequest request)
        {
            // Each call builds and disposes its own HttpClient.
            using (var wb = new HttpClient())
            {
                var json = JsonConvert.SerializeObject(request);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                if (this._timeOutInSeconds > 0)
                    wb.Timeout = new TimeSpan(0, 0, this._timeOutInSeconds);

                var responseContent = wb.PostAsync(this._apiUrl + AddStoreSubscriptionPath, content).Result;

                if (responseContent != null)
                {
                    if (responseContent.IsSuccessStatusCode)
                    {
                        // The body must be a bare "true" or "false", in any letter case. Any other
                        // text makes Convert.ToBoolean throw FormatException instead of returning
                        // false.
                        return Convert.ToBoolean(responseContent.Content.ReadAsStringAsync().Result);
                    }
                }
                // Reached only when the status is non-success, so the caller cannot tell a
                // rejection from a server error.
                return false;
            }
        }

        /// <summary>
        /// Updates an existing store subscription in the database.
        /// </summary>
        /// <param name="request">Contains all subscription information.</param>
        /// <returns>false in case of an error.</returns>
        public bool UpdateStoreSubscription (UpdateStoreSubscriptionRequest request)
        {
            using (var wb = new HttpClient())
            {
                var json = JsonConvert.SerializeObject(request);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                if (this._timeOutInSeconds > 0)
                    wb.Timeout = new TimeSpan(0, 0, this._timeOutInSeconds);

                var responseContent = wb.PostAsync(this._apiUrl + UpdateStoreSubscriptionPath, content).Result;

                if (responseContent != null)
                {
                    if (responseContent.IsSuccessStatusCode)
                    {
                        // The same boolean parsing rule as AddStoreSubscription applies.
                        return System.Convert.ToBoolean(responseContent.Content.ReadAsStringAsync().Result);
                    }
                }
                return false;
            }
        }
    }
}
