/*
 * Checks the add and edit personal contact view model: each invalid input shows its error, leaves
 * the window open and writes nothing; a valid add writes one entry per address and closes the
 * window; edit mode loads a contact's default and second address. Personal gives the existing
 * contacts the duplicate checks run against.
 */
using System.Linq;
using RecipientDirectoryDialog.Model;
using RecipientDirectoryDialog.ViewModel;
using Xunit;

namespace RecipientDirectoryDialog.Tests
{
    public class AddPersonalContactTests
    {
        /// <summary>
        /// Ann Lee already has two addresses, one default and one not, so she cannot take a third;
        /// Carl Diaz has one.
        /// </summary>
        private static RecipientList Personal()
        {
            var list = new RecipientList();
            MyContactsTests.Add(list, 0, "Ann", "Lee", "ann@home.net");
            MyContactsTests.Add(list, 0, "Ann", "Lee", "ann@work.net", isDefault: false);
            MyContactsTests.Add(list, 0, "Carl", "Diaz", "carl@home.net");
            return list;
        }

        [Theory]
        [InlineData("", "Eve", "eve@moe.org", "", "Please enter a last name.")]
        [InlineData("Moe", "", "eve@moe.org", "", "Please enter a first name.")]
        [InlineData("Moe", "Eve", "", "", "Please enter an email address.")]
        [InlineData("Moe", "Eve", "eve at moe.org", "", "The email address is not valid.")]
        [InlineData("Moe", "Eve", "eve@moe.org", "eve@", "The email address is not valid.")]
        [InlineData("Lee", "Ann", "ann@third.net", "", "A contact can have at most two email addresses.")]
        [InlineData("Diaz", "Carl", "carl@home.net", "", "This contact already exists.")]
        [InlineData("Moe", "Eve", "eve@moe.org", " EVE@moe.org", "This email address already exists.")]
        [InlineData("Moe", "Eve", "eve@moe.org", "carl@home.net", "This email address already exists.")]
        public void Add_RejectsInvalidInputAndWritesNothing(string last, string first, string email, string second, string error)
        {
            var result = new RecipientList();
            // The third argument true selects adding. Edit mode passes false and gets the "Edit
            // Personal Contact" title.
            var vm = new AddPersonalContactWindowViewModel(result, Personal(), true);
            bool closed = false;
            vm.RequestCloseWindow += (s, e) => closed = true;
            vm.LastName = last;
            vm.FirstName = first;
            vm.Email = email;
            vm.SecondEmail = second;

            vm.AddButtonCommand();

            Assert.Equal(error, vm.ErrorTextContent);
            Assert.False(closed);
            // Nothing was written to the result list.
            Assert.Equal(0, result.Count);
        }

        [Fact]
        public void Add_WritesBothEmailsWithTheFirstAsDefault()
        {
            var result = new RecipientList();
            var vm = new AddPersonalContactWindowViewModel(result, Personal(), true);
            bool? closed = null;
            vm.RequestCloseWindow += (s, e) => closed = e.DialogResult;
            vm.LastName = "Moe";
            vm.FirstName = "Eve";
            vm.Organization = "Moe Inc";
            // Surrounding spaces are trimmed before the address is stored.
            vm.Email = " eve@moe.org ";
            vm.SecondEmail = "eve@home.org";

            vm.AddButtonCommand();

            Assert.True(closed);
            Assert.Equal(new[] { "eve@moe.org", "eve@home.org" }, result.Data.Select(item => item.EmailItem.email));
            Assert.Equal(new[] { true, false }, result.Data.Select(item => item.IsDefault));
            // Both entries get the "Last, First" display name, provider 0 and the personal source.
            Assert.True(result.Data.All(item => item.DisplayName == "Moe, Eve" && item.ProviderId == 0 && item.Source == SourceType.RST_PERSONAL));
        }

        [Fact]
        public void Edit_LoadsDefaultAndSecondEmail()
        {
            // Ann's two entries are reversed, so the non-default address comes first; edit mode
            // still puts the default address into Email.
            var person = new RecipientList(Personal().Data.Take(2).Reverse().ToArray());
            var vm = new AddPersonalContactWindowViewModel(person, new RecipientList(), false);

            Assert.Equal("ann@home.net", vm.Email);
            Assert.Equal("ann@work.net", vm.SecondEmail);
            Assert.True(vm.IsSecondEmailEnable);
            Assert.Equal("Edit Personal Contact", vm.WindowTitle);
        }
    }
}
