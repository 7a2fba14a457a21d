using System.IO;
using System.Runtime.Serialization;
using IMService;
using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.GoogleChat
{
    /// <summary>
    /// Represents an account with access to Google Chat.
    /// </summary>
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct ChatUser
    {
        /// <summary>
        /// Resource name for a Google Chat user.
        /// </summary>
        [DataMember(Name = "name")]
        public string name;

        /// <summary>
        /// Optional field for users not in the same console organization.
        /// </summary>
        [DataMember(Name = "displayName")]
        public string displayName;

        /// <summary>
        /// Unique identifier for the user’s Google Workspace domain.
        /// This ID is the same used by APIs Identity Directory API.
        /// </summary>
        [DataMember(Name = "domainId")]
        public string domainId;

        /// <summary>
        /// User type.
        /// <item><term>HUMAN</term><description>Human user</description></item>
        /// <item><term>BOT</term><description>The Chat app user.</description></item>
        /// </summary>
        [DataMember(Name = "type")]
        public string type;

        /// <summary>
        /// Whether a user is anonymous.
        /// True for users outside the user's Google Workspace organization.
        /// </summary>
        [DataMember(Name = "isAnonymous")]
        public bool isAnonymous;
    }
}
