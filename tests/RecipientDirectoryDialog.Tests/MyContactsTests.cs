/*
 * Builds MyContactsWindowViewModel over a fixed list of Google (3), Exchange (5) and personal (0)
 * contacts and checks pre-selection from a recipient string, search across the tabs, the push
 * button in each mode, and adding a personal contact through a tab's event. HostRecipientManager
 * gives the view model the provider descriptions for ids 3 and 5. Add builds each entry the way
 * the dialog's lists hold them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RecipientDirectoryDialog.Model;
using RecipientDirectoryDialog.Services;
using RecipientDirectoryDialog.ViewModel;
using Xunit;

namespace RecipientDirectoryDialog.Tests
{
    /// <summary>
    /// The host's side of the dialog: its provider descriptions.
    /// </summary>
    public class HostRecipientManager : IRecipientManager
    {
        public void SetRecipientProviders(IntPtr providerArray, int num) { }
        public void SetNotificationProviders(IntPtr providerArray, int num) { }
        /// <summary>
        /// Only ids 3 and 5 get names; provider 0 is shown as "Personal" by the view model.
        /// </summary>
        public Dictionary<int, string> GetShortDescriptionDictionary() { return new Dictionary<int, string> { { 3, "Google" }, { 5, "Exchange" } }; }
        public Dictionary<int, System.Windows.Media.ImageSource> GetIconDictionary() { throw new NotSupportedException(); }
        public Dictionary<int, int> GetMaxMessageLengthDictionary() { return new Dictionary<int, int>(); }
        public List<int> GetRecipientsProviderIds() { return new List<int> { 3, 5 }; }
    }

    public class MyContactsTests
    {
        internal static void Add(RecipientList list, int providerId, string first, string last, string email, string organization = "", bool isDefault = true, string lastUsed = "")
        {
            // Display names are "Last, First", as the view models compare them.
            string displayName = last + ", " + first;
            // Provider 0 gives a personal source and any other provider an email source; each
            // email is filed under Work with empty IM and phone items.
            list.Add(providerId, providerId == 0 ? SourceType.RST_PERSONAL : SourceType.RST_EMAIL, "profile", email, displayName, first, last, organization, "",
                new EmailItem { email = email, displayName = displayName, category = EmailCategory.Work }, new IMItem(), new PhoneItem(),
                new CompanyItem { displayName = organization }, isDefault, lastUsed);
        }

        /// <summary>
        /// Ann appears twice: her Google address as default with a last-used value and her Exchange
        /// address as non-default. Bob has a last-used value; Carl is personal.
        /// </summary>
        private static RecipientList Contacts()
        {
            var list = new RecipientList();
            Add(list, 3, "Ann", "Lee", "ann@acme.com", "Acme", lastUsed: "2024-05-01");
            Add(list, 5, "Ann", "Lee", "ann.lee@acme.com", "Acme", isDefault: false);
            Add(list, 5, "Bob", "Stone", "bob@globex.com", "Globex", lastUsed: "2024-06-01");
            Add(list, 0, "Carl", "Diaz", "carl@home.net");
            return list;
        }

        [Fact]
        public void PreSelection_SelectsKnownAddressesAndDefaultNamesAndKeepsUnknownOnes()
        {
            var vm = new MyContactsWindowViewModel(new HostRecipientManager(), Contacts(), " bob@globex.com ;Ann Lee; new@x.org ; Dee Fox Jr;", DialogMode.EMAIL_TO);

            var selected = vm.SelectedRecipientList.Data;
            Assert.Equal(new[] { "ann@acme.com", "bob@globex.com", "new@x.org", "" }, selected.Select(item => item.EmailItem.email));
            Assert.Equal("Fox, Dee", selected[3].DisplayName);
            Assert.True(selected.Skip(2).All(item => item.ProviderId == 0 && item.Source == SourceType.RST_PERSONAL));
            // In EMAIL_TO mode the button reads "Select"; in PERSONAL mode it reads "OK".
            Assert.Equal("Select", vm.PushButtonContent);
        }

        [Fact]
        public void Search_FiltersEveryTabAndTabsKeepTheirOrder()
        {
            var vm = new MyContactsWindowViewModel(new HostRecipientManager(), Contacts(), DialogMode.VIEW_MY_CONTACTS);
            var tabs = vm.ViewTabItems;
            // The first tab lists only the two contacts with a last-used value, Bob's ahead of
            // Ann's.
            Assert.Equal(new[] { "Stone, Bob", "Lee, Ann" }, tabs[0].Contacts.Select(item => item.DisplayName));
            // The fourth tab orders by provider: both Exchange entries, then Google, then
            // personal.
            Assert.Equal(new[] { "Exchange", "Exchange", "Google", "Personal" },
                tabs[3].Contacts.Select(item => item.ProviderId == 0 ? "Personal" : item.ProviderId == 3 ? "Google" : "Exchange"));

            // Search ignores case: "ACME" matches the organization "Acme" and filters each tab;
            // the asserts below read the same tab objects.
            vm.SearchText = "ACME";

            Assert.Empty(tabs[0].Contacts.Where(item => item.Organization != "Acme"));
            Assert.Equal(2, tabs[1].Contacts.Count);
            Assert.Equal(2, tabs[2].Contacts.Count);
            Assert.Equal(2, tabs[3].Contacts.Count);
        }

        [Fact]
        public void PushButton_InEmailToModeWarnsUntilSomethingIsSelected()
        {
            var vm = new MyContactsWindowViewModel(new HostRecipientManager(), Contacts(), DialogMode.EMAIL_TO);
            bool? closed = null;
            object warning = null;
            vm.RequestCloseWindow += (s, e) => closed = e.DialogResult;
            vm.ConfirmWindowServiceEvent += (s, e) => warning = e.ViewModel;

            // With nothing selected, the warning goes out through ConfirmWindowServiceEvent and
            // the window stays open.
            vm.PushButtonCommand.Execute(null);
            Assert.IsType<FlatMessageBoxViewModel>(warning);
            Assert.Null(closed);

            vm.ViewTabItems[1].Contacts[0].IsSelected = true;
            vm.PushButtonCommand.Execute(null);
            Assert.True(closed);
        }

        [Fact]
        public void PersonalMode_ShowsPersonalContactsAndAddsNewOnes()
        {
            // Takes no pre-selection string; PERSONAL mode shows a single by-source tab holding
            // only the personal contacts.
            var vm = new MyContactsWindowViewModel(new HostRecipientManager(), Contacts(), null, DialogMode.PERSONAL);
            var tab = Assert.IsType<BySourceContactsViewModel>(Assert.Single(vm.ViewTabItems));
            Assert.Equal("carl@home.net", Assert.Single(tab.Contacts).EmailItem.email);
            Assert.Equal("OK", vm.PushButtonContent);

            // Plays the host's part: answers the dialog and passes its DialogResult back as the
            // event's result.
            tab.AddPersonalContactWindowServiceEvent += (s, e) =>
            {
                var dialog = (AddPersonalContactWindowViewModel)e.ViewModel;
                dialog.RequestCloseWindow += (s2, e2) => e.Result = e2.DialogResult;
                dialog.LastName = "Moe";
                dialog.FirstName = "Eve";
                dialog.Email = "eve@moe.org";
                dialog.AddButtonCommand();
            };
            tab.AddPersonalContactCommand.Execute(null);

            // The new contact is appended after the existing one, both in PersonalRecipientList
            // and in the tab.
            Assert.Equal(new[] { "carl@home.net", "eve@moe.org" }, vm.PersonalRecipientList.Data.Select(item => item.EmailItem.email));
            Assert.Equal(2, tab.Contacts.Count);
        }
    }
}
