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
    struct SpaceList
    {
        /// <summary>
        /// Empty or null on the last page; loop until it is.
        /// </summary>
        [DataMember(Name = "nextPageToken")]
        public string nextPageToken;

        [DataMember(Name = "spaces")]
        public Space[] spaces;
    }
}
