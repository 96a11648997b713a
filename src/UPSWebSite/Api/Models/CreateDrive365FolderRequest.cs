/*
 * JSON body posted to create an organization folder: email, token and organization ID.
 */
namespace UPSWebSite.Api.Models
{
    public class CreateDrive365FolderRequest
    {
        public string Email { get; set; }
        public string Token { get; set; }
        public int OrganizationID { get; set; }
    }
}
