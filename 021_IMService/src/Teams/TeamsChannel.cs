/*
 * Represents a team channel as an IFriend so it can be a message target, with a combined id that
 * SendMessage later splits back into its team and channel parts.
 */
namespace IMService.Teams
{
    class TeamsChannel : IFriend
    {
        public TeamsChannel(string teamId, string channelId, string teamName, string channelName)
        {
            // The "<=>" separator is what SendMessage looks for to choose the channel path over
            // the chat path.
            Id = teamId + "<=>" + channelId;
            _channelName = channelName;
            _teamName = teamName;
        }

        public string Id { get; }

        /// <summary>
        /// Example: team "Sales" and channel "General" give "(Sales) General"; with an empty team
        /// name only "General" is returned.
        /// </summary>
        public string Name {
            get {
                var name = string.Empty;
                if (!string.IsNullOrEmpty(_teamName))
                {
                    name += "(" + _teamName + ") ";
                }
                name += _channelName;
                return name;
            }
        }

        public string FirstName => string.Empty;

        public string LastName => string.Empty;

        public string Organization => string.Empty;

        public string Label => string.Empty;

        private readonly string _channelName;
        private readonly string _teamName;
    }
}
