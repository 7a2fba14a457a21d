/*
 * Turns raw vCard text from the CardDAV multiget into recipient entries. VCardEntry scans the card
 * line by line and keeps FN, recognised EMAIL values, TEL, UID and ORG. GenerateContactEntries
 * then builds one YahooContactsEntry per kept email, copying the shared card fields into each. A
 * card with no kept email produces no entries, so it never becomes a recipient.
 */
using RecipientService.UpdateFromService;
using System.Collections.Generic;
using System.Linq;

namespace RecipientService.YahooContacts
{
    class YahooContactsGenerator
    {
        public static List<YahooContactsEntry> GenerateContactEntries(string vCard)
        {
            List<YahooContactsEntry> entries = new List<YahooContactsEntry>();
            VCardEntry vEntry = new VCardEntry(vCard);

            if (vEntry.EMAILS.Count > 0)
            {
                foreach (var email in vEntry.EMAILS)
                {
                    // A card with two kept emails yields two entries that share the same Id and
                    // display name.
                    entries.Add(new YahooContactsEntry(vEntry, email));
                }
            }

            return entries;
        }  
    }

    class VCardEntry
    {
        public VCardEntry(string vCard)
        {
            // Splits on CRLF only; empty lines are discarded.
            string[] vCardLines = vCard.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            EMAILS = new List<string>();

            foreach (var rawLine in vCardLines)
            {
                // Strips trailing semicolons, e.g. "ORG:Acme;;" becomes "ORG:Acme", so ORG holds
                // "Acme".
                string line = rawLine.TrimEnd(new char[] { ';' });

                if (line.StartsWith("FN:", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Takes everything after "FN:". If the card has several FN lines, the last one
                    // wins.
                    FN = line.Substring(line.IndexOf("FN:") + 3);
                }
                else if (line.StartsWith("EMAIL", System.StringComparison.OrdinalIgnoreCase))
                {
                    if (line.Contains("PREF"))
                    {
                        EMAILS.Add(line.Substring(line.IndexOf(':') + 1));
                    }
                    else if (line.Contains("INTERNET"))
                    {
                        EMAILS.Add(line.Substring(line.IndexOf(':') + 1));
                    }
                    else if (line.Contains("X400"))
                    {
                        EMAILS.Add(line.Substring(line.IndexOf(':') + 1));
                    }
                }
                else if (line.StartsWith("TEL:", System.StringComparison.OrdinalIgnoreCase) || line.StartsWith("TEL;", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Keeps the part after the last colon, e.g. "TEL;TYPE=CELL:555" gives "555". A
                    // later TEL line replaces an earlier one.
                    string[] tels = line.Split(new char[] { ':' });
                    if (line.Length > 1)
                    {
                        TEL = tels[tels.Length - 1];
                    }
                }
                else if (line.StartsWith("UID:", System.StringComparison.OrdinalIgnoreCase))
                {
                    // UID and ORG, like FN, take the text after their prefix and are overwritten
                    // by any repeat.
                    UID = line.Substring(line.IndexOf("UID:") + 4);
                }
                else if (line.StartsWith("ORG:", System.StringComparison.OrdinalIgnoreCase))
                {
                    ORG = line.Substring(line.IndexOf("ORG:") + 4);
                }
            }
        }

        public string UID { get; private set; }

        public List<string> EMAILS { get; private set; }

        public string FN { get; private set; }

        public string ORG { get; private set; }

        public string ADR { get; private set; }

        public string TEL { get; private set; }
    }

    class YahooContactsEntry : IRecipientEntry
    {
        /// <summary>
        /// Id falls back to FN when the card has no UID. Missing ORG and TEL become empty strings;
        /// FirstName, LastName and Address are always empty.
        /// </summary>
        public YahooContactsEntry(VCardEntry v, string email)
        {
            this.Id = string.IsNullOrEmpty(v.UID) ? v.FN : v.UID;
            this.DisplayName = v.FN;
            this.FirstName = this.LastName = string.Empty;
            this.Organization = v.ORG ?? string.Empty;
            this.Address = string.Empty;
            this.EmailItem = new EmailItem() { email = email, displayName = v.FN, category = EmailCategory.None };
            this.IMItem = new IMItem() { displayName = string.Empty, email = string.Empty };
            this.PhoneItem = new PhoneItem() { number = v.TEL ?? string.Empty, category = PhoneCategory.None };
            this.CompanyItem = new CompanyItem() { address = string.Empty, displayName = this.Organization };
        }

        public string Id { get; private set; }
        public string DisplayName { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Organization { get; private set; }
        public string Address { get; private set; }
        public EmailItem EmailItem { get; private set; }
        public IMItem IMItem { get; private set; }
        public PhoneItem PhoneItem { get; private set; }
        public CompanyItem CompanyItem { get; private set; }
    }
}
