using System;
using System.Linq;

namespace UPSClient_PCL
{
    /// <summary>
    /// Filled from the subscription-details JSON. Nullable dates and organization id stay null when
    /// the server omits them.
    /// </summary>
    public class SubscriptionResponse
    {
        public string SubscriptionType { get; set; }

        public string SubscriptionStatus { get; set; }

        public bool IsTrial { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? FinishDate { get; set; }

        /// <summary>
        /// Null when the user belongs to no organization.
        /// </summary>
        public int? OrganizationId { get; set; }

        public bool IsInAnOrganization { get; set; }

        public string OrganizationName { get; set; }

        /// <summary>
        /// This id is what CreateAndAssignDrive365OrganizationFolder produces. It may be null
        /// before a folder exists.
        /// </summary>
        public string Drive365OrganizationFolderId { get; set; }

        public bool IsOrgEditor { get; set; }

        /// <summary>
        /// The role of the current user in the organization
        /// </summary>
        public string Role { get; set; }

        /// <summary>
        /// Is this subscription from a store (iPhone or Android)
        /// </summary>
        public string FromStore { get; set; }
    }
}
