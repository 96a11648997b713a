/*
 * Reply to folder creation: the new folder ID as a public field, a message, and a status whose
 * zero value means Error.
 */
namespace UPSWebSite.Api.Models
{
    public class CreateDrive365FolderResponse
    {
        public string Drive365FolderId;
        public string Message { get; set; }
        public CreateDrive365FolderStatus Status { get; set; }
    }

    public enum CreateDrive365FolderStatus
    {
        Error = 0,
        FolderCreated = 1,
    }
}
