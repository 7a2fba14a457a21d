/*
 * Data-contract shape of a Slack user profile: four public string fields, each mapped to a member
 * of the same name; absent members stay null.
 */
using System.Runtime.Serialization;

namespace IMService.Slack
{
    // https://api.slack.com/types/user
    [DataContract]
    class UserProfile
    {
        [DataMember(Name = "first_name")]
        public string first_name;
        [DataMember(Name = "last_name")]
        public string last_name;
        [DataMember(Name = "real_name")]
        public string real_name;
        [DataMember(Name = "email")]
        public string email;
    }
}
