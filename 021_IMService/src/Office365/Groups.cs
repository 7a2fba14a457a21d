using System.Runtime.Serialization;
using IMService.OAuth2;
using IMService;
using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.Office365
{
    /// <summary>
    /// The "value" array of the reply; it is null when that key is absent.
    /// </summary>
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct Groups
    {
        //value: contains array of groups
        [DataMember(Name = "value")]
        public OfficeGroup[] groups;
    }

    /// <summary>
    /// PascalCase keys must match the reply's casing exactly; they differ from id and displayName.
    /// </summary>
    [DataContract]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct OfficeGroup
    {
        [DataMember(Name = "id")]
        public string id;

        [DataMember(Name = "displayName")]
        public string displayName;

        //Email address of the group.
        [DataMember(Name = "EmailAddress")]
        public string emailAddress;

        //The access level granted to the caller. 
        //Possible values are Owner, Member (a member of the group), 
        //or null (if no specific relationship exists).
        [DataMember(Name = "AccessType")]
        public string accessType;

        //Whether the caller has favored this group.
        [DataMember(Name = "IsFavorite")]
        public bool isFavorite;
    }
}
