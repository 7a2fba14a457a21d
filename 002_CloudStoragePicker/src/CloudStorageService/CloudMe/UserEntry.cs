using System.Runtime.Serialization;

namespace CloudStorageService.CloudMe
{
    /// <summary>
    /// The account's user entry: who the user is and the group the account belongs to.
    /// </summary>
    [DataContract]
    class UserEntry
    {
        [DataMember] public string userId;
        [DataMember] public string email;
        [DataMember] public string groupId;
        [DataMember] public Author author;
    }

    [DataContract]
    class Author
    {
        [DataMember] public string name;
    }
}
