using System.Runtime.Serialization;
using IMService;
using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.GoogleChat
{
    /// <summary>
    /// A chat message.
    /// minimized JSON payloads for faster transactions
    /// </summary>
    ///
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct Message
    {
        /// <summary>
        /// Resource name, assigned by the server
        /// Format: spaces/{space}/messages/{message}
        /// </summary>
        [DataMember(Name = "name")]
        public string name;

        /// <summary>
        /// User who created the message
        /// </summary>
        [DataMember(Name = "sender")]
        public ChatUser sender;

        /// <summary>
        /// resource, not writable
        /// </summary>
        [DataMember(Name = "createTime")]
        public string createTime;

        /// <summary>
        /// resource, not writable
        /// </summary>
        [DataMember(Name = "lastUpdateTime")]
        public string lastUpdateTime;

        /// <summary>
        /// resource, not writable
        /// </summary>
        [DataMember(Name = "deleteTime")]
        public string deleteTime;

        /// <summary>
        /// plain-text body of the message
        /// Markdown supported formatting
        /// Links: link label <http://link/url>
        /// Mentions: <userEmail>
        /// Emoji: Enter emoji code, such as :sparkles:
        /// </summary>
        [DataMember(Name = "text")]
        public string text;

        /// <summary>
        /// resource, request but not response
        /// Space where the message is posted
        /// Format: spaces/{space}
        /// </summary>
        [DataMember(Name = "space")]
        public Space space;

        /// <summary>
        /// Only support on response
        /// </summary>
        [DataMember(Name = "clientAssignedMessageId")]
        public string clientAssignedMessageId;
    }
}
