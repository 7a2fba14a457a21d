/*
 * Maps OAuth2 token response JSON onto data-contract structs, keyed by the snake_case names in
 * each DataMember attribute; both tokens are held as MelveRix values, not plain strings.
 */
using System.Runtime.Serialization;

namespace RecipientService.OAuth2
{
    /// <summary>
    /// Holds only the two token fields, with no expiry, type or user data.
    /// </summary>
    [DataContract]
    public struct OAuth2Secret
    {
        [DataMember(Name = "access_token")]
        public SecureStringOperations.MelveRix accessToken;
        [DataMember(Name = "refresh_token")]
        public SecureStringOperations.MelveRix refreshToken;
    }

    [DataContract]
    public struct OAuth2Token
    {
        [DataMember(Name = "access_token")]
        public SecureStringOperations.MelveRix accessToken;
        [DataMember(Name = "refresh_token")]
        public SecureStringOperations.MelveRix refreshToken;
        [DataMember(Name = "expires_in")]
        public int expiresIn;
        [DataMember(Name = "token_type")]
        public string tokenType;
        [DataMember(Name = "authed_user")]
        public AuthedUser authedUser;
    }

    /// <summary>
    /// Has the same non-token fields as OAuth2Token, with both tokens left out.
    /// </summary>
    [DataContract]
    public struct OAuth2Data
    {
        [DataMember(Name = "expires_in")]
        public int expiresIn;
        [DataMember(Name = "token_type")]
        public string tokenType;
        [DataMember(Name = "authed_user")]
        public AuthedUser authedUser;
    }
}
