/*
 * Adapts a Google Chat space to IFriend, storing only the id and name passed to the constructor.
 */
namespace IMService.GoogleChat
{
    internal class GoogleChatSpace : IFriend
    {
        private string _id;
        private string _name;

        public GoogleChatSpace (string id, string name)
        {
            _id = id;
            _name = name;
        }

        public string Id
        {
            get { return _id; }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// A space has no person fields, so FirstName, LastName, Organization and Label return
        /// empty strings rather than null.
        /// </summary>
        public string FirstName
        {
            get
            {
                return string.Empty;
            }
        }

        public string LastName
        {
            get
            {
                return string.Empty;
            }
        }

        public string Organization
        {
            get
            {
                return string.Empty;
            }
        }

        public string Label
        {
            get
            {
                return string.Empty;
            }
        }
    }
}
