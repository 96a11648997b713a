/*
 * Reply from both member calls: a list of members, each a name and email, with a message key and
 * its parameter.
 */
using System.Collections.Generic;

namespace UPSClient_PCL
{
    public class MembersResponse
    {
        public List<MemberModel> MembersList { get; set; }

        public string MessageKey { get; set; }

        public string MessageParam { get; set; }

        public class MemberModel
        {
            public string Name { get; set; }

            public string Email { get; set; }
        }
    }
}
