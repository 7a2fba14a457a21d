/*
 * Data contracts that DataContractJsonSerializer fills from Slack Web API JSON responses. The Name
 * on each DataMember is the JSON key; the C# field names match them. SlackContactsService reads
 * ContactsList for the member list and SlackAccountInfo for the signed-in user. A key absent from
 * the JSON leaves its field at the default: null, false or 0.
 */
using SecureStringOperations;
using System.Runtime.Serialization.Json;

namespace RecipientService.SlackContacts
{
    #region json parse
    [System.Runtime.Serialization.DataContractAttribute()]
    class ContactsList
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "ok")]
        public bool ok;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "members")]
        public SlackUserInfo[] members;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "error")]
        public string error;
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    class SlackAccountInfo
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "ok")]
        public bool ok;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "user")]
        public SlackUserInfo user;
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    class SlackUserInfo
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "id")]
        public string id;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "name")]
        public string name;
        /// <summary>
        /// When true, the member is left out of the recipient list.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "deleted")]
        public bool deleted;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "color")]
        public string color;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "profile")]
        public UserProfile profile;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "is_admin")]
        public bool is_admin;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "is_owner")]
        public bool is_owner;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "is_restricted")]
        public bool is_restricted;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "is_ultra_restricted")]
        public bool is_ultra_restricted;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "tz")]
        public string tz;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "tz_label")]
        public string tz_label;
        /// <summary>
        /// Plain int offset, kept separate from the textual tz and tz_label.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "tz_offset")]
        public int tz_offset;
        /// <summary>
        /// Held as long because the value does not fit the int range used for tz_offset.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "updated")]
        public long updated;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "has_2fa")]
        public bool has_2fa;
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    class AuthTestResponse
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "ok")]
        public bool ok;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "url")]
        public string url;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "team")]
        public string team;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "user")]
        public string user;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "team_id")]
        public string team_id;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "user_id")]
        public string user_id;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "error")]
        public string error;
    }

    [System.Runtime.Serialization.DataContractAttribute()]
    class AuthAccessResponse
    {
        [System.Runtime.Serialization.DataMemberAttribute(Name = "ok")]
        public bool ok;
        /// <summary>
        /// The token is a plain string here, unlike the MelveRix used for secrets elsewhere.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Name = "access_token")]
        public string access_token;
        [System.Runtime.Serialization.DataMemberAttribute(Name = "scope")]
        public string scope;
    }
    #endregion
}
