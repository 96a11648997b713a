/*
 * Checks each client call and Utils.GetPurchaseUrl against a StubServer that the constructor
 * starts and Dispose stops. xUnit builds a new instance per test, so every test starts on a fresh
 * port with no accounts. Tests sign up first, because the stub answers any other call only when
 * the email and token match a stored account; the Subscription and AddMember helpers always send
 * the Email constant, so they work only with a token from SignUp(Email). Refused calls are
 * expected to give null or false, and other outcomes show up as error lists and message keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UPSClient_PCL.Models;
using UPSServerStub;
using UPSWebSite.Api.Models;
using Xunit;

namespace UPSClient_PCL.Tests
{
    /// <summary>
    /// Calls the clients against the stand-in server, started for each test on a free loopback port.
    /// </summary>
    public class ClientTests : IDisposable
    {
        private const string Email = "ann@example.com";
        /// <summary>
        /// Expected prefix of every URL GetPurchaseUrl returns; the assertions compare whole
        /// strings, so any change of host or path breaks them.
        /// </summary>
        private const string PurchaseSite = "https://www.service-host.example/ups/Purchase/";

        private readonly StubServer _server;
        private readonly string _apiUrl;
        private readonly AccountClient _account;
        private readonly SubscriptionClient _subscriptions;
        private readonly MembersClient _members;

        public ClientTests()
        {
            // Port 0 makes the OS choose a free loopback port; the probe is stopped so that the
            // stub can listen on that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            this._apiUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/ups/api/";
            probe.Stop();

            this._server = new StubServer(this._apiUrl);
            this._server.Start();
            this._account = new AccountClient(this._apiUrl);
            this._subscriptions = new SubscriptionClient(this._apiUrl);
            this._members = new MembersClient(this._apiUrl);
        }

        public void Dispose()
        {
            // Stop sets the stopped flag before closing the listener, so the serving thread's
            // failed GetContext ends its loop instead of throwing.
            this._server.Stop();
        }

        private string SignUp(string email)
        {
            // The stub accepts any non-empty password; a refused sign-up, for instance for an
            // email already used, gives a null token here.
            return this._account.SignUp(new SignUpRequest { Email = email, Password = "secret" }).Token;
        }

        private SubscriptionResponse Subscription(string token)
        {
            return this._subscriptions.GetSubscriptionInfo(new SubscriptionRequest { Email = Email, Token = token });
        }

        private MembersResponse AddMember(string token, string memberEmail)
        {
            var insert = new List<MembersResponse.MemberModel> { new MembersResponse.MemberModel { Name = "Bob", Email = memberEmail } };
            return this._members.AddOrganizationMembers(new MembersRequest { Email = Email, Token = token, InsertList = insert });
        }

        [Fact]
        public void SignUp_ReturnsATokenOnceAndAnErrorForTheSameEmail()
        {
            var first = this._account.SignUp(new SignUpRequest { Email = Email, Password = "secret" });
            var second = this._account.SignUp(new SignUpRequest { Email = Email, Password = "secret" });

            Assert.Empty(first.Errors);
            Assert.False(string.IsNullOrEmpty(first.Token));
            // The stub matches emails case-insensitively and still sends a normal reply, with a
            // null token and an entry in Errors, rather than a failure status.
            Assert.Null(second.Token);
            Assert.Contains("Email is already signed up", second.Errors);
        }

        [Fact]
        public void StartTrial_StartsOnceThenReportsItAlreadyStarted()
        {
            var request = new StartTrialRequest { Email = Email, Token = this.SignUp(Email), Product = "Editor" };

            Assert.Equal(StartTrialStatus.TrialStarted, this._account.StartTrial(request).Status);
            // The same request is sent twice; the stub keeps the first product and reports
            // TrialAlreadyStarted for every later call.
            Assert.Equal(StartTrialStatus.TrialAlreadyStarted, this._account.StartTrial(request).Status);
        }

        [Fact]
        public void GetSubscriptionInfo_ShowsTheTrial()
        {
            var token = this.SignUp(Email);
            this._account.StartTrial(new StartTrialRequest { Email = Email, Token = token, Product = "Editor" });

            var subscription = this.Subscription(token);

            Assert.True(subscription.IsTrial);
            Assert.Equal("Trial", subscription.SubscriptionStatus);
            Assert.Equal("Editor", subscription.SubscriptionType);
            // The stub sets FinishDate to the trial start plus 30 days, so the difference is
            // exactly 30 days.
            Assert.Equal(TimeSpan.FromDays(30), subscription.FinishDate - subscription.StartDate);
        }

        [Fact]
        public void AddStoreSubscription_IsRefusedUntilTheTestAcceptsReceipts()
        {
            var token = this.SignUp(Email);
            var request = new AddStoreSubscriptionRequest { Email = Email, Token = token, Receipt = "receipt", From = "Android" };

            // AcceptReceipts starts false, so the first call is refused, and the same request
            // succeeds only after the flag is set.
            Assert.False(this._subscriptions.AddStoreSubscription(request));
            this._server.AcceptReceipts = true;
            Assert.True(this._subscriptions.AddStoreSubscription(request));
            Assert.Equal("Android", this.Subscription(token).FromStore);
        }

        [Fact]
        public void UpdateStoreSubscription_IsRefusedUntilTheTestAcceptsReceipts()
        {
            var token = this.SignUp(Email);
            var request = new UpdateStoreSubscriptionRequest { Email = Email, Token = token, Receipt = "receipt 2", From = "iPhone" };
            // An update needs a stored store subscription, so one is added first; receipts are
            // then refused again so that the first update fails on that flag alone.
            this._server.AcceptReceipts = true;
            this._subscriptions.AddStoreSubscription(new AddStoreSubscriptionRequest { Email = Email, Token = token, Receipt = "receipt", From = "Android" });
            this._server.AcceptReceipts = false;

            Assert.False(this._subscriptions.UpdateStoreSubscription(request));
            this._server.AcceptReceipts = true;
            Assert.True(this._subscriptions.UpdateStoreSubscription(request));
            Assert.Equal("iPhone", this.Subscription(token).FromStore);
        }

        [Fact]
        public void AddOrganizationMembers_AddsAMemberOnceAndReportsTheDuplicate()
        {
            var token = this.SignUp(Email);

            var added = this.AddMember(token, "bob@example.com");
            var again = this.AddMember(token, "bob@example.com");

            // The first add creates the organization with the signed-up account as its first
            // member and editor, so the list starts with Email; the second add skips the duplicate
            // and names it in MessageParam.
            Assert.Equal(new[] { Email, "bob@example.com" }, added.MembersList.Select(m => m.Email));
            Assert.Equal("MemberAlreadyExists", again.MessageKey);
            Assert.Equal("bob@example.com", again.MessageParam);
        }

        [Fact]
        public void GetOrganizationMembers_ListsTheMembersAdded()
        {
            var token = this.SignUp(Email);
            this.AddMember(token, "bob@example.com");

            var members = this._members.GetOrganizationMembers(new MembersRequest { Email = Email, Token = token });

            Assert.Equal(new[] { Email, "bob@example.com" }, members.MembersList.Select(m => m.Email));
        }

        [Fact]
        public void CreateAndAssignDrive365OrganizationFolder_CreatesTheFolderTheSubscriptionShows()
        {
            var token = this.SignUp(Email);
            this.AddMember(token, "bob@example.com");
            // OrganizationId has a value only after AddMember has created the organization;
            // without it, .Value would throw InvalidOperationException.
            var organizationId = this.Subscription(token).OrganizationId.Value;

            var folder = this._account.CreateAndAssignDrive365OrganizationFolder(new CreateDrive365FolderRequest { Email = Email, Token = token, OrganizationID = organizationId });

            Assert.Equal(CreateDrive365FolderStatus.FolderCreated, folder.Status);
            // The folder id is stored on the organization, so a later subscription lookup returns
            // the same value the folder reply gave.
            Assert.Equal(folder.Drive365FolderId, this.Subscription(token).Drive365OrganizationFolderId);
        }

        [Fact]
        public void GetPurchaseUrl_LeadsATrialToTheBuyPage()
        {
            var token = this.SignUp(Email);
            this._account.StartTrial(new StartTrialRequest { Email = Email, Token = token, Product = "Editor" });

            // A trial with the project plan leads to PurchaseCompleteEditor, and the '@' in the
            // email is escaped as %40.
            Assert.Equal(PurchaseSite + "PurchaseCompleteEditor?email=ann%40example.com", Utils.GetPurchaseUrl(this.Subscription(token), Email, true));
        }

        /// <summary>
        /// Cases: a null subscription without the project plan leads to PurchaseAdvancedViewer; a
        /// non-trial one with the project plan leads to RenewCompleteEditor, with '+' escaped as
        /// %2B and '@' as %40; a null email leaves the email parameter empty.
        /// </summary>
        [Theory]
        [InlineData(null, "ann@example.com", false, "PurchaseAdvancedViewer?email=ann%40example.com")]
        [InlineData(false, "ann+1@example.com", true, "RenewCompleteEditor?email=ann%2B1%40example.com")]
        [InlineData(false, null, false, "RenewAdvancedViewer?email=")]
        public void GetPurchaseUrl_PicksThePageAndEscapesTheEmail(bool? isTrial, string email, bool isProjectPlan, string page)
        {
            // A null isTrial gives no subscription, so GetPurchaseUrl receives null.
            var subscription = isTrial == null ? null : new SubscriptionResponse { IsTrial = isTrial.Value };

            Assert.Equal(PurchaseSite + page, Utils.GetPurchaseUrl(subscription, email, isProjectPlan));
        }

        [Fact]
        public void NonSuccessReplies_GiveNullOrFalse()
        {
            // The account exists, so each call below fails on the wrong token alone; receipts are
            // accepted, so a false from the store calls comes from that refusal and not from the
            // receipt flag.
            this.SignUp(Email);
            this._server.AcceptReceipts = true;
            const string wrongToken = "wrong";

            // The extra missing/ segment puts the request under a path the stub has no handler
            // for, so the stub answers 404, and the client is expected to return null.
            Assert.Null(new AccountClient(this._apiUrl + "missing/").SignUp(new SignUpRequest { Email = "new@example.com", Password = "secret" }));
            Assert.Null(this._account.StartTrial(new StartTrialRequest { Email = Email, Token = wrongToken, Product = "Editor" }));
            // OrganizationID keeps its default value; the token check refuses the call before the
            // id is compared.
            Assert.Null(this._account.CreateAndAssignDrive365OrganizationFolder(new CreateDrive365FolderRequest { Email = Email, Token = wrongToken }));
            Assert.Null(this.Subscription(wrongToken));
            Assert.False(this._subscriptions.AddStoreSubscription(new AddStoreSubscriptionRequest { Email = Email, Token = wrongToken }));
            Assert.False(this._subscriptions.UpdateStoreSubscription(new UpdateStoreSubscriptionRequest { Email = Email, Token = wrongToken }));
            Assert.Null(this.AddMember(wrongToken, "bob@example.com"));
            Assert.Null(this._members.GetOrganizationMembers(new MembersRequest { Email = Email, Token = wrongToken }));
        }

        [Fact]
        public void ApiUrlWithoutTrailingSlash_StillReachesTheServer()
        {
            // With the trailing slash removed, the clients must still form request paths that the
            // stub matches exactly after its base path.
            var apiUrl = this._apiUrl.TrimEnd('/');

            var token = new AccountClient(apiUrl).SignUp(new SignUpRequest { Email = Email, Password = "secret" }).Token;

            Assert.NotNull(new SubscriptionClient(apiUrl).GetSubscriptionInfo(new SubscriptionRequest { Email = Email, Token = token }));
            Assert.NotNull(new MembersClient(apiUrl).GetOrganizationMembers(new MembersRequest { Email = Email, Token = token }));
        }
    }
}
