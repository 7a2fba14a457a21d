/*
 * Represents a Teams chat as an IFriend whose id SendMessage places directly into the chat message
 * path.
 */
namespace IMService.Teams
{
    class TeamsChat : IFriend
    {
        public TeamsChat(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        public string FirstName => string.Empty;
        public string LastName => string.Empty;
        public string Organization => string.Empty;
        public string Label => string.Empty;
    }
}
