using System;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using UPSWebSite.Api.Models;
using UPSClient_PCL.Models;

namespace UPSClient_PCL
{
    /// <summary>
    /// Communicates with the ProjectPlan365 server to check a user's (email and password) subscription or
    /// if the user has access to a specific cloud.
    /// </summary>
    public class AccountClient
    {
        private const string StartTrialPath = "Account/StartTrial";
        private const string SignUpPath = "Account/SignUp";
        private const string CreateAndAssignDrive365OrganizationFolderPath = "Account/CreateAndAssignDrive365OrganizationFolder";

        private int _timeOutInSeconds;

        /// <summary>
        /// A call with no arguments binds to this overload. It keeps the default URL and a zero
        /// timeout, which means HttpClient's default.
        /// </summary>
        public AccountClient() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="apiUrl">
        /// Optional parameter for the Api Url.
        /// </param>
        public AccountClient (string apiUrl = null, int timeOutInSeconds = 0)
        {
            // The rules match the other clients: null keeps the default, and a trailing "/" is
            // added when missing.
            if(apiUrl != null)
            {
                this._apiUrl = apiUrl;

                if(!this._apiUrl.EndsWith("/", StringComparison.Ordinal))
                    this._apiUrl += "/";
            }

            this._timeOutInSeconds = timeOutInSeconds;
        }

        // The API Url
        private readonly string _apiUrl = "https://www.service-host.example/ups/api/";

        /// <summary>
        /// Starts a trial for the account.
        /// </summary>
        /// <param name="request">
        /// Containing information on the account.
        /// </param>
        /// <returns>
        /// Return an object containing information on the trial.
        /// Returns null if it fails for some reason.
        /// </returns>
        public StartTrialResponse StartTrial (StartTrialRequest request)
        {
            // Returns null on a non-success status. StartTrialStatus in the body distinguishes an
            // error, an already-started trial and a new trial.
            using (var wb = new HttpClient())
            {
                var json = JsonConvert.SerializeObject(request);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                if (this._timeOutInSeconds > 0)
                    wb.Timeout = new TimeSpan(0, 0, this._timeOutInSeconds);

                var responseContent = wb.PostAsync(this._apiUrl + StartTrialPath, content).Result;

                if (responseContent != null)
                {
                    if (responseContent.IsSuccessStatusCode)
                    {
                        var returnObj = JsonConvert.DeserializeObject<StartTrialResponse>(responseContent.Content.ReadAsStringAsync().Result);
                        return returnObj;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Posts email, password and the serialized AppSecret. Returns null on a non-success
        /// status. Otherwise, check SignUpResponse.Errors for failures the server reported.
        /// </summary>
        public SignUpResponse SignUp(SignUpRequest request)
        {
            using (var wb = new HttpClient())
            {
                var json = JsonConvert.SerializeObject(request);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                if (this._timeOutInSeconds > 0)
                    wb.Timeout = new TimeSpan(0, 0, this._timeOutInSeconds);

                var responseContent = wb.PostAsync(this._apiUrl + SignUpPath, content).Result;

                if (responseContent != null)
                {
                    if (responseContent.IsSuccessStatusCode)
                    {
                        // A successful HTTP status can still carry entries in Errors.
                        var returnObj = JsonConvert.DeserializeObject<SignUpResponse>(responseContent.Content.ReadAsStringAsync().Result);
                        return returnObj;
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// The current account must be an organization account.
        /// We will create an organization folder and assign it to the current user.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public CreateDrive365FolderResponse CreateAndAssignDrive365OrganizationFolder(CreateDrive365FolderRequest request)
        {
            // The request needs the organization id as well as the email and token.
            using (var wb = new HttpClient())
            {
                var json = JsonConvert.SerializeObject(request);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                if (this._timeOutInSeconds > 0)
                    wb.Timeout = new TimeSpan(0, 0, this._timeOutInSeconds);

                var responseContent = wb.PostAsync(this._apiUrl + CreateAndAssignDrive365OrganizationFolderPath, content).Result;

                if (responseContent != null)
                {
                    if (responseContent.IsSuccessStatusCode)
                    {
                        // Check Status rather than only null. A successful HTTP reply can still
                        // report Error.
                        var returnObj = JsonConvert.DeserializeObject<CreateDrive365FolderResponse>(responseContent.Content.ReadAsStringAsync().Result);
                        return returnObj;
                    }
                }
                return null;
            }
        }
    }
}
