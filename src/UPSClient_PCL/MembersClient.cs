/*
 * Posts organization-member requests to the web API as JSON and turns the replies into
 * MembersResponse objects. The constructor fixes the base URL and an optional timeout. Each method
 * then makes a new HttpClient, serializes the request, posts it to the base URL plus its own path,
 * and waits for the reply. A success status gives the deserialized body, and any other status
 * gives null.
 */
using System;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;

namespace UPSClient_PCL
{
    public class MembersClient
    {
        #region Fields
        private const string GetOrganizationMembersPath = "Members/GetOrganizationMembers";
        private const string AddOrganizationMembersPath = "Members/AddOrganizationMembers";

        private int _timeOutInSeconds;

        // The API Url
        private readonly string _apiUrl = "https://www.service-host.example/ups/api/";
        #endregion

        #region Constructors
        public MembersClient(string apiUrl = null, int timeOutInSeconds = 0)
        {
            if(apiUrl != null)
            {
                this._apiUrl = apiUrl;

                // Adds the trailing slash that the relative paths need, so an apiUrl ending in api
                // becomes api/ before a path is joined on.
                if(!this._apiUrl.EndsWith("/", StringComparison.Ordinal))
                    this._apiUrl += "/";
            }

            this._timeOutInSeconds = timeOutInSeconds;
        }
        #endregion

        #region Methods
        public MembersResponse GetOrganizationMembers(MembersRequest request)
        {
            using (var wb = new HttpClient())
            {
                var json = JsonConvert.SerializeObject(request);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                // Zero or less keeps HttpClient's default timeout; 30 becomes a 30-second
                // TimeSpan.
                if (this._timeOutInSeconds > 0)
                    wb.Timeout = new TimeSpan(0, 0, this._timeOutInSeconds);

                // .Result blocks until the post completes, so a timeout or network failure is
                // thrown here as an exception instead of giving null.
                var responseContent = wb.PostAsync(this._apiUrl + GetOrganizationMembersPath, content).Result;

                if (responseContent != null)
                {
                    if (responseContent.IsSuccessStatusCode)
                    {
                        var returnObj = JsonConvert.DeserializeObject< MembersResponse > (responseContent.Content.ReadAsStringAsync().Result );
                        return returnObj;
                    }
                }
                return null;

            }
        }

        public MembersResponse AddOrganizationMembers(MembersRequest request)
        {
            using (var wb = new HttpClient())
            {
                var json = JsonConvert.SerializeObject(request);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                if (this._timeOutInSeconds > 0)
                    wb.Timeout = new TimeSpan(0, 0, this._timeOutInSeconds);

                var responseContent = wb.PostAsync(this._apiUrl + AddOrganizationMembersPath, content).Result;

                if (responseContent != null)
                {
                    if (responseContent.IsSuccessStatusCode)
                    {
                        var returnObj = JsonConvert.DeserializeObject<MembersResponse>(responseContent.Content.ReadAsStringAsync().Result);
                        return returnObj;
                    }
                }
                return null;

            }
        }
        #endregion
    }
}
