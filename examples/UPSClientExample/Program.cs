/*
 * Runs each client call once against the API URL from the command line and prints every reply, or
 * "null" where a call gave null. Sign-up yields the token that every later request carries along
 * with the email; if sign-up fails, the token is null and the remaining calls are still made with
 * it. The member calls run before the second subscription lookup, so the folder request uses an
 * organization id read after them. The store calls send a fixed placeholder receipt and print
 * their boolean results.
 */
using System;
using System.Collections.Generic;
using UPSClient_PCL;
using UPSClient_PCL.Models;
using UPSWebSite.Api.Models;

namespace UPSClientExample
{
    /// <summary>
    /// Calls each of the library's jobs in turn and prints what comes back.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Arguments: API_URL EMAIL PASSWORD MEMBER_EMAIL
        /// </summary>
        public static void Main(string[] args)
        {
            // Fewer than four arguments make this line throw IndexOutOfRangeException; nothing
            // checks the count before it.
            string apiUrl = args[0], email = args[1], password = args[2], memberEmail = args[3];
            var account = new AccountClient(apiUrl);
            var subscriptions = new SubscriptionClient(apiUrl);
            var members = new MembersClient(apiUrl);

            var signUp = account.SignUp(new SignUpRequest { Email = email, Password = password });
            if (signUp == null)
                Console.WriteLine("SignUp: null");
            else if (signUp.Errors.Count == 0)
                Console.WriteLine("SignUp: token " + signUp.Token);
            else
                signUp.Errors.ForEach(error => Console.WriteLine("SignUp error: " + error));
            // Null when sign-up returned null; when the reply has errors, this holds whatever
            // Token came back, which the stub server leaves unset.
            var token = signUp?.Token;

            var trial = account.StartTrial(new StartTrialRequest { Email = email, Token = token, Product = "Editor" });
            Console.WriteLine(trial == null ? "StartTrial: null" : "StartTrial: " + trial.Status + ", " + trial.Message);

            var subscription = subscriptions.GetSubscriptionInfo(new SubscriptionRequest { Email = email, Token = token });
            Console.WriteLine(subscription == null ? "Subscription: null" : "Subscription: " + subscription.SubscriptionType + ", " + subscription.SubscriptionStatus
                + ", IsTrial " + subscription.IsTrial + ", " + subscription.StartDate + " to " + subscription.FinishDate);

            // A null subscription is passed through as is; the tests expect true to select the
            // Editor pages rather than the AdvancedViewer ones.
            Console.WriteLine("Purchase URL: " + Utils.GetPurchaseUrl(subscription, email, true));

            var insert = new List<MembersResponse.MemberModel> { new MembersResponse.MemberModel { Name = memberEmail.Split('@')[0], Email = memberEmail } };
            PrintMembers("AddOrganizationMembers", members.AddOrganizationMembers(new MembersRequest { Email = email, Token = token, InsertList = insert }));
            PrintMembers("GetOrganizationMembers", members.GetOrganizationMembers(new MembersRequest { Email = email, Token = token }));

            subscription = subscriptions.GetSubscriptionInfo(new SubscriptionRequest { Email = email, Token = token });
            // Falls back to organization id 0 when the lookup gave null or its OrganizationId had
            // no value.
            var folder = account.CreateAndAssignDrive365OrganizationFolder(new CreateDrive365FolderRequest { Email = email, Token = token, OrganizationID = subscription?.OrganizationId ?? 0 });
            Console.WriteLine(folder == null ? "CreateAndAssignDrive365OrganizationFolder: null"
                : "CreateAndAssignDrive365OrganizationFolder: " + folder.Status + ", " + (folder.Drive365FolderId ?? folder.Message));

            Console.WriteLine("AddStoreSubscription: " + subscriptions.AddStoreSubscription(new AddStoreSubscriptionRequest { Email = email, Token = token, Receipt = "sample-receipt", From = "Android" }));
            Console.WriteLine("UpdateStoreSubscription: " + subscriptions.UpdateStoreSubscription(new UpdateStoreSubscriptionRequest { Email = email, Token = token, Receipt = "sample-receipt", From = "Android" }));
        }

        private static void PrintMembers(string call, MembersResponse reply)
        {
            if (reply == null)
            {
                Console.WriteLine(call + ": null");
                return;
            }
            Console.WriteLine(call + ":");
            // A reply without a list prints only the heading; a MessageKey, such as a
            // duplicate-member notice, is printed with its parameter after the list.
            reply.MembersList?.ForEach(member => Console.WriteLine("  " + member.Name + ", " + member.Email));
            if (reply.MessageKey != null)
                Console.WriteLine("  " + reply.MessageKey + " " + reply.MessageParam);
        }
    }
}
