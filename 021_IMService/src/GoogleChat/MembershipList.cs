using System.Collections.Generic;
using System.Runtime.Serialization;
using IMService.OAuth2;
using IMService;
using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.GoogleChat
{
    /// <summary>
    /// List the property names and their message types included in this Struct
    /// </summary>
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct MembershipList
    {
        /// <summary>
        /// Null when the reply has no memberships key.
        /// </summary>
        [DataMember(Name = "memberships")]
        public Membership[] memberships;

        /// <summary>
        /// Continuation token to retrieve the next page of results. 
        /// It’s empty for the last page of results.
        /// </summary>
        [DataMember(Name = "nextPageToken")]
        public string nextPageToken;

    }
}
