/*
 * Request body for both member calls: the caller's email and token, plus a list of name and email
 * entries.
 */
using System.Collections.Generic;

namespace UPSClient_PCL
{
    public class MembersRequest
    {
        public string Email { get; set; }

        public string Token { get; set; }
        
        public List<MembersResponse.MemberModel> InsertList { get; set; }
    }
}
