/*
 * Describes a user record for DataContract serialization, with its nested ProvisionedPlan entries
 * held as an array.
 */
using System.Runtime.Serialization;


namespace IMService.Office365
{
    [DataContract]
    struct User
    {
        /// <summary>
        /// The key holds '@' and '.', which no C# identifier can contain, so it needs this explicit
        /// name.
        /// </summary>
        [DataMember(Name = "@odata.context")]
        public string dataContext;

        [DataMember(Name = "id")]
        public string id;

        [DataMember(Name = "mail")]
        public string mail;

        [DataMember(Name = "displayName")]
        public string displayName;

        [DataMember(Name = "userPrincipalName")]
        public string userPrincipalName;

        [DataMember(Name = "provisionedPlans")]
        public ProvisionedPlan[] provisionedPlans;
    }
}
