using System;

namespace UPSClient_PCL
{
    /// <summary>
    /// Builds purchase and renewal page links against a fixed site root that ignores any apiUrl
    /// passed to the clients.
    /// </summary>
    public class Utils
    {
        private static readonly string BaseUrl = "https://www.service-host.example/ups/";
        private static readonly string PurchaseViewerPage = "Purchase/PurchaseAdvancedViewer";
        private static readonly string PurchaseEditorPage = "Purchase/PurchaseCompleteEditor";
        private static readonly string RenewViewerPage = "Purchase/RenewAdvancedViewer";
        private static readonly string RenewEditorPage = "Purchase/RenewCompleteEditor";

        /// <summary>
        /// A null subscription or a trial leads to the buy page. A paid one leads to the renew
        /// page. isProjectPlan picks the editor page over the viewer page.
        /// </summary>
        public static string GetPurchaseUrl(SubscriptionResponse subscription, string email, bool isProjectPlan)
        {
            if (subscription == null || subscription.IsTrial)
                return GetBuyPurchaseUrl(email, isProjectPlan);
            else
                return GetRenewPurchaseUrl(email, isProjectPlan);
        }

        /// <summary>
        /// The page where the user might renew his subscription.
        /// </summary>
        /// <param name="email">
        /// The account email. If email is null no email will be set in the URL.
        /// </param>
        /// <returns></returns>
        private static string GetRenewPurchaseUrl(string email, bool isProjectPlan)
        {
            return BaseUrl + (isProjectPlan ? RenewEditorPage : RenewViewerPage) + "?email=" + (email != null ? Uri.EscapeDataString(email) : "");
        }

        /// <summary>
        /// The page where the user might extend his trial period to paid monthly plan.
        /// </summary>
        /// <param name="email">
        /// The account email. If email is null no email will be set in the URL.
        /// </param>
        /// <returns></returns>
        private static string GetBuyPurchaseUrl(string email, bool isProjectPlan)
        {
            // The same escaping rule applies. A trial user with editor access gets
            // ".../Purchase/PurchaseCompleteEditor?email=...".
            return BaseUrl + (isProjectPlan ? PurchaseEditorPage : PurchaseViewerPage) + "?email=" + (email != null ? Uri.EscapeDataString(email) : "");
        }
    }
}
