/*
 * Reads a JSON error reply, in which the key error holds an object with code and message strings,
 * into Error and its nested ErrorDetails.
 */
using System.Runtime.Serialization;
using IMService;
using IMService.OAuth2;
using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.Office365
{
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct Error
    {
        /// <summary>
        /// Stays default when the key is absent.
        /// </summary>
        [DataMember(Name = "error")]
        public ErrorDetails errorDetails;
    }

    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct ErrorDetails
    {
        [DataMember(Name = "code")]
        public string code;

        [DataMember(Name = "message")]
        public string message;
    }
}
