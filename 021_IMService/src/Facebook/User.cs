/*
 * Binds the JSON keys id, email and name of a user reply to three string fields through data
 * contract serialization.
 */
using System.Runtime.Serialization;
using System.Security;
using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.Facebook
{
    //
    // This class stores the retrieves for Facebook authorization service.
    //
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct User
    {
        /// <summary>
        /// A key absent from the JSON leaves its field null.
        /// </summary>
        [DataMember(Name = "id")]
        public string id;

        [DataMember(Name = "email")]
        public string email;

        [DataMember(Name = "name")]
        public string name;
    }
}
