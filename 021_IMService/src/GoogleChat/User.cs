using System.Runtime.Serialization;
using IMService;
using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.GoogleChat
{
    /// <summary>
    /// All the information about the authorized user.
    /// </summary>
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct User
    {
        /// <summary>
        /// sub is the stable id for the account; email may be missing, depending on scope.
        /// </summary>
        [DataMember(Name = "sub")]
        public string sub;

        [DataMember(Name = "email")]
        public string email;

        [DataMember(Name = "name")]
        public string name;

        /// <summary>
        /// Language code
        /// </summary>
        [DataMember(Name = "locale")]
        public string locale;
    }
}
