using System.Runtime.Serialization;
using IMService;
using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.GoogleChat
{
    /// <summary>
    /// Represents an account’s membership in a space, such as whether the user is invited to, part of, or absent from a given space.
    /// </summary>
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct Membership
    {
        /// <summary>
        /// Resource name of the membership, assigned by the server. 
        /// Format: spaces/{space}/members/{member}.
        /// </summary>
        [DataMember(Name = "name")]
        public string name;

        /// <summary>
        /// State of the membership.
        /// <item><term>JOINED</term><description>The user has joined the space.</description></item>
        /// <item><term>INVITED</term><description>The user has been invited to join the space, but hasn’t yet joined.</description></item>
        /// <item><term>NOT_A_MEMBER</term><description>The user has neither accepted an invitation to join the space, nor initiated the process to join the space.</description></item>
        /// </summary>
        [DataMember(Name = "state")]
        public string state;

        /// <summary>
        /// User's role within a Chat space, which determines their permitted actions in the space.
        /// <item><term>ROLE_MEMBER</term><description>A regular member of the space.</description></item>
        /// <item><term>ROLE_MANAGER</term><description>A space manager.</description></item>
        /// </summary>
        [DataMember(Name = "role")]
        public string role;

        /// <summary>
        /// A User object with information about all users.
        /// </summary>
        [DataMember(Name = "member")]
        public ChatUser user;

    }
}
