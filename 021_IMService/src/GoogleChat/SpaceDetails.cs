using System.Runtime.Serialization;
using IMService;
using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.GoogleChat
{
    /// <summary>
    /// Optional details of a space; either field may be null.
    /// </summary>
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct SpaceDetails
    {
        /// <summary>
        /// A description of the space. 
        /// This field is only populated for spaces with space type SPACE HISTORY ON or SAPCE HISTORY ON.
        /// </summary>
        [DataMember(Name = "description")]
        public string description;

        /// <summary>
        /// The space’s rules.
        /// This field is only populated for spaces with space type SPACE HISTORY ON or SAPCE HISTORY ON.
        /// </summary>
        [DataMember(Name = "guidelines")]
        public string guidelines;
    }
}
