using System.Runtime.Serialization;
using IMService;
using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.GoogleChat
{
    /// <summary>
    /// A space in Google Chat.
    /// </summary>
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct Space
    {
        /// <summary>
        /// Resource name of the space.
        /// </summary>
        [DataMember(Name = "name")]
        public string name;

        /// <summary>
        /// The space’s display name.
        /// </summary>
        [DataMember(Name = "displayName")]
        public string displayName;

        /// <summary>
        /// Space type
        /// <item><term>ROOM</term><description>A place where people send messages, share files, and collaborate.</description></item>
        /// <item><term>DM</term><description>A 1:1 messaging space between a person and a Chat app.</description></item>
        /// </summary>
        [DataMember(Name = "spaceType")]
        public string spaceType;

        /// <summary>
        /// This object is used for space only.
        /// </summary>
        [DataMember(Name = "spaceDetails")]
        public SpaceDetails spaceDetails;
    }
}
