using System.Runtime.Serialization;
using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.GTalk
{
    //
    // This class represents a user object. It doesn't represent all the information returned about the user, just those we need.
    //
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct User
    {
        /// <summary>
        /// Fields map by DataMember name; keys that are missing leave null.
        /// </summary>
        [DataMember(Name = "id")]
        public string id;

        [DataMember(Name = "email")]
        public string email;

        [DataMember(Name = "name")]
        public string name;
    }
}
