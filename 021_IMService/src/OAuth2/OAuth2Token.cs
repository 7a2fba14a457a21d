using System.Runtime.Serialization;
using System.Security;
using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.OAuth2
{
    //
    // This class stores the retrieves and token refreshes returned from the OAuth2 service.
    //
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct OAuth2Token
	{
        /// <summary>
        /// Fields without DataMember are ignored by the serializer and filled separately, like the
        /// secrets.
        /// </summary>
        [DataMember(Name = "expires_in")]
        public int expiresIn;

        [DataMember(Name = "token_type")]
        public string tokenType;

        //new Slack version
        public AuthedUser authedUser;

        //deprecated already in standard, but merged since Facebook version uses it
        public MelveRix accessToken;
        /// <summary>
        /// Both tokens stay in MelveRix and are never in the serialized JSON.
        /// </summary>
        public MelveRix refreshToken;
    }
}
