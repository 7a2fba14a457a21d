/*
 * JSON mapping of the userinfo fields, matched by their snake_case names. Fields missing from the
 * answer stay null.
 */
using System.Runtime.Serialization;

namespace RecipientService.YahooContacts
{
    /// <summary>
    /// The OpenID Connect userinfo answer.
    /// </summary>
    [DataContract]
    class YahooProfile
    {
        [DataMember(Name = "email")]
        public string email;
        [DataMember(Name = "family_name")]
        public string familyName;
        [DataMember(Name = "given_name")]
        public string givenName;
    }
}
