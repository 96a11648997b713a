// A stand-in for the account and subscription server, not the real service: it keeps accounts in
// memory, checks no store receipt and sends no mail.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UPSClient_PCL;
using UPSClient_PCL.Models;
using UPSWebSite.Api.Models;

namespace UPSServerStub
{
    /// <summary>
    /// Answers the clients' calls from the accounts, trials, store subscriptions and organizations
    /// that earlier calls stored.
    /// </summary>
    public class StubServer
    {
        private const string SignUpPath = "Account/SignUp";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _basePath;
        private readonly Dictionary<string, Func<JObject, Account, object>> _handlers;
        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private int _lastOrganizationId;
        private volatile bool _stopped;

        /// <summary>
        /// No receipt can be checked here, so the store calls answer false unless a test sets this.
        /// </summary>
        public bool AcceptReceipts { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="prefix">
        /// The listener prefix, e.g. "http://localhost:5080/ups/api/".
        /// </param>
        public StubServer(string prefix)
        {
            this._listener.Prefixes.Add(prefix);
            this._basePath = new Uri(prefix).AbsolutePath;
            this._handlers = new Dictionary<string, Func<JObject, Account, object>>
            {
                { SignUpPath, (r, a) => this.SignUp(r.ToObject<SignUpRequest>()) },
                { "Account/StartTrial", (r, a) => this.StartTrial(a, r.ToObject<StartTrialRequest>()) },
                { "Account/CreateAndAssignDrive365OrganizationFolder", (r, a) => this.CreateFolder(a, r.ToObject<CreateDrive365FolderRequest>()) },
                { "Subscription/GetSubscriptionDetails", (r, a) => this.GetSubscriptionDetails(a) },
                { "Subscription/AddStoreSubscription", (r, a) => this.AddStoreSubscription(a, r.ToObject<AddStoreSubscriptionRequest>()) },
                { "Subscription/UpdateStoreSubscription", (r, a) => this.UpdateStoreSubscription(a, r.ToObject<UpdateStoreSubscriptionRequest>()) },
                { "Members/GetOrganizationMembers", (r, a) => this.GetOrganizationMembers(a) },
                { "Members/AddOrganizationMembers", (r, a) => this.AddOrganizationMembers(a, r.ToObject<MembersRequest>()) },
            };
        }

        /// <summary>
        /// Starts listening and answers the calls one at a time on a background thread.
        /// </summary>
        public void Start()
        {
            this._listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Stop()
        {
            this._stopped = true;
            this._listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = this._listener.GetContext();
                }
                catch (Exception) when (this._stopped)
                {
                    return;
                }
                this.Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath.Substring(this._basePath.Length);
                if (!this._handlers.TryGetValue(path, out var handler))
                {
                    response.StatusCode = 404;
                    return;
                }

                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                    body = reader.ReadToEnd();
                var request = JObject.Parse(body);

                Account account = null;
                if (path != SignUpPath)
                {
                    account = this.Find((string)request["Email"]);
                    if (account == null || account.Token != (string)request["Token"])
                    {
                        response.StatusCode = 401;
                        return;
                    }
                }

                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(handler(request, account)));
                response.ContentType = "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (JsonException)
            {
                response.StatusCode = 400;
            }
            finally
            {
                response.Close();
            }
        }

        private Account Find(string email)
        {
            return email != null && this._accounts.TryGetValue(email, out var account) ? account : null;
        }

        private SignUpResponse SignUp(SignUpRequest request)
        {
            var response = new SignUpResponse();
            if (string.IsNullOrEmpty(request.Email))
                response.Errors.Add("Email is required");
            else if (this.Find(request.Email) != null)
                response.Errors.Add("Email is already signed up");
            if (string.IsNullOrEmpty(request.Password))
                response.Errors.Add("Password is required");
            if (response.Errors.Count > 0)
                return response;

            var account = new Account { Email = request.Email, Token = Guid.NewGuid().ToString() };
            this._accounts[account.Email] = account;
            response.Email = account.Email;
            response.Token = account.Token;
            return response;
        }

        private StartTrialResponse StartTrial(Account account, StartTrialRequest request)
        {
            if (string.IsNullOrEmpty(request.Product))
                return new StartTrialResponse { Status = StartTrialStatus.Error, Message = "A product is required to start a trial." };
            if (account.TrialProduct != null)
                return new StartTrialResponse { Status = StartTrialStatus.TrialAlreadyStarted, Message = "The trial of " + account.TrialProduct + " has already started." };

            account.TrialProduct = request.Product;
            account.TrialStart = DateTime.UtcNow;
            return new StartTrialResponse { Status = StartTrialStatus.TrialStarted, Message = "A 30-day trial of " + request.Product + " has started." };
        }

        private SubscriptionResponse GetSubscriptionDetails(Account account)
        {
            var response = new SubscriptionResponse();
            if (account.Store != null)
            {
                response.SubscriptionStatus = "Active";
                response.FromStore = account.Store.From;
            }
            else if (account.TrialProduct != null)
            {
                response.SubscriptionType = account.TrialProduct;
                response.SubscriptionStatus = "Trial";
                response.IsTrial = true;
                response.StartDate = account.TrialStart;
                response.FinishDate = account.TrialStart.AddDays(30);
            }
            else
                response.SubscriptionStatus = "None";

            var organization = account.Organization;
            if (organization != null)
            {
                response.OrganizationId = organization.Id;
                response.IsInAnOrganization = true;
                response.OrganizationName = organization.Name;
                response.Drive365OrganizationFolderId = organization.FolderId;
                response.IsOrgEditor = organization.Editor == account;
                response.Role = response.IsOrgEditor ? "Editor" : "Member";
            }
            return response;
        }

        private bool AddStoreSubscription(Account account, AddStoreSubscriptionRequest request)
        {
            if (!this.AcceptReceipts || account.Store != null)
                return false;
            account.Store = request;
            return true;
        }

        private bool UpdateStoreSubscription(Account account, UpdateStoreSubscriptionRequest request)
        {
            if (!this.AcceptReceipts || account.Store == null)
                return false;
            account.Store.Receipt = request.Receipt;
            account.Store.From = request.From;
            return true;
        }

        private MembersResponse GetOrganizationMembers(Account account)
        {
            if (account.Organization == null)
                return new MembersResponse { MessageKey = "NotInAnOrganization" };
            return new MembersResponse { MembersList = account.Organization.Members };
        }

        private MembersResponse AddOrganizationMembers(Account account, MembersRequest request)
        {
            if (account.Organization == null)
            {
                account.Organization = new Organization
                {
                    Id = ++this._lastOrganizationId,
                    Name = account.Email.Substring(account.Email.IndexOf('@') + 1),
                    Editor = account,
                };
                account.Organization.Members.Add(new MembersResponse.MemberModel { Name = account.Email.Split('@')[0], Email = account.Email });
            }

            var organization = account.Organization;
            var response = new MembersResponse { MembersList = organization.Members };
            foreach (var member in request.InsertList ?? new List<MembersResponse.MemberModel>())
            {
                if (organization.Members.Any(m => string.Equals(m.Email, member.Email, StringComparison.OrdinalIgnoreCase)))
                {
                    response.MessageKey = "MemberAlreadyExists";
                    response.MessageParam = member.Email;
                    continue;
                }
                organization.Members.Add(member);
                var joined = this.Find(member.Email);
                if (joined != null)
                    joined.Organization = organization;
            }
            return response;
        }

        private CreateDrive365FolderResponse CreateFolder(Account account, CreateDrive365FolderRequest request)
        {
            var organization = account.Organization;
            if (organization == null || organization.Id != request.OrganizationID)
                return new CreateDrive365FolderResponse { Status = CreateDrive365FolderStatus.Error, Message = "The account is not in organization " + request.OrganizationID + "." };

            organization.FolderId = Guid.NewGuid().ToString();
            return new CreateDrive365FolderResponse { Status = CreateDrive365FolderStatus.FolderCreated, Drive365FolderId = organization.FolderId };
        }

        private class Account
        {
            public string Email;
            public string Token;
            public string TrialProduct;
            public DateTime TrialStart;
            public AddStoreSubscriptionRequest Store;
            public Organization Organization;
        }

        private class Organization
        {
            public int Id;
            public string Name;
            public Account Editor;
            public string FolderId;
            public List<MembersResponse.MemberModel> Members = new List<MembersResponse.MemberModel>();
        }
    }
}
