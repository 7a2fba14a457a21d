using SecureStringOperations;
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
    struct OAuth2TokenSecret
	{
        /// <summary>
        /// The MelveRix fields are filled by ParseStream through their DataMember Name, which
        /// must be the attribute's first named argument.
        /// </summary>
        [DataMember(Name = "authed_user")]
        public AuthedUser authedUser;

        // Facebook only
        [DataMember(Name = "refresh_token")]
        public MelveRix refreshToken;

        [DataMember(Name = "access_token")]
        public MelveRix accessToken;
    }
}
