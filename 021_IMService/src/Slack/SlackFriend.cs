/*
 * Holds one Slack user as an IFriend with an id, an optional first and last name, and a display
 * name that the constructor sets once through SetDisplayName. Organization and Label always return
 * empty strings.
 */
namespace IMService.Slack
{
    class SlackFriend: IFriend
    {
        private string _id;
        private string _firstname;
        private string _lastname;
        private string _name;

        public SlackFriend(string id, string firstname, string lastname)
        {
            _id = id;
            _firstname = firstname;
            _lastname = lastname;

            SetDisplayName(id, firstname, lastname);
        }

        /// <summary>
        /// Picks the display name by which parts are non-null. Both give "Ann Lee", only one gives
        /// that part, and neither falls back to the id. Empty strings count as present, so ("U1",
        /// "", "Lee") yields " Lee".
        /// </summary>
        private void SetDisplayName(string id, string firstname, string lastname)
        {
            if (firstname is null && lastname is null)
            {
                _name = id;
                return;
            }

            if (firstname is object && lastname is object)
            {
                _name = firstname + " " + lastname;
            }
            else if (firstname is object)
            {
                _name = firstname;
            }else
            {
                _name = lastname;
            }

        }

        public string Id
        {
            get
            {
                return _id;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string FirstName
        {
            get
            {
                return _firstname;
            }
        }

        public string LastName
        {
            get
            {
                return _lastname;
            }
        }

        public string Organization
        {
            get
            {
                // A Slack organization is a Team, similar to a company. We won't use this.
                // See: https://get.slack.help/en/articles/115004851688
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
