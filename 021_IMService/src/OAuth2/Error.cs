using System.Runtime.Serialization;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.OAuth2
{
    //
    // This class stores the retrieves and token refreshes returned from the OAuth2 service.
    //
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct Error
    {
        /// <summary>
        /// Maps the OAuth2 error reply: error goes to code, error_description to message.
        /// </summary>
        [DataMember(Name = "error")]
        public string code;

        [DataMember(Name = "error_description")]
        public string message;
    }
}
