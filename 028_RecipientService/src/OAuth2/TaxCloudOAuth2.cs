/*
 * Data contracts for OAuth2 JSON replies: a signed-in user's access token, and an error code with
 * its description.
 */
using System.Runtime.Serialization;

namespace RecipientService.OAuth2
{
    [DataContract]
    public class AuthedUser
    {
        [DataMember(Name = "access_token")]
        public string accessToken;
    }

    [DataContract]
    internal class Error
    {
        [DataMember(Name = "error")]
        public string code;

        [DataMember(Name = "error_description")]
        public string message;
    }
}
