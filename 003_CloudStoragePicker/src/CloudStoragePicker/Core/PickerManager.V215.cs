using System;
using System.Linq;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// The accounts as the 2.15/2.20 panes look them up: by account id alone, by provider with a
    /// window for the sign-in, and the provider's text and kind.
    /// </summary>
    public partial class PickerManager
    {
        /// <summary>
        /// The account of the id, whichever provider holds it; null when none does.
        /// </summary>
        public Picker GetPicker(string authId)
        {
            if (string.IsNullOrEmpty(authId))
                return null;
            return GetPickerCreators().SelectMany(c => c.GetPickers()).FirstOrDefault(p => p.PickerAuthId == authId);
        }

        /// <summary>
        /// The signed-in accounts of one provider.
        /// </summary>
        public Picker[] GetPickers(int creatorId)
        {
            var creator = GetPickerCreator(creatorId);
            return creator == null ? new Picker[0] : creator.GetPickers().Where(p => p.IsAuthorized).ToArray();
        }

        /// <summary>
        /// The signed-in accounts whose pickers have any of the capability bits.
        /// </summary>
        public Picker[] GetPickers(ulong caps)
        {
            return GetPickers().Where(p => (p.Caps & caps) != 0).ToArray();
        }

        /// <summary>
        /// The first account whose picker shows the kind of storage (the local computer's picker for
        /// PickerType.LOCAL); null when no provider has one.
        /// </summary>
        public Picker GetLocalPicker(PickerType type)
        {
            return GetPickerCreators().SelectMany(c => c.GetPickers()).FirstOrDefault(p => p.Type == type);
        }

        /// <summary>
        /// The cloud providers with any of the capability bits that keep more than one account.
        /// </summary>
        public PickerCreator[] FilterMultiAccountSupportCloudPickerCreator(ulong caps)
        {
            return GetPickerCreators().Where(c => (c.Caps & caps) != 0 && c.SupportMultiAccount && c.PickerType == PickerType.Cloud).ToArray();
        }

        public bool IsAuthorized(string authId)
        {
            var picker = GetPicker(authId);
            return picker != null && picker.IsAuthorized;
        }

        public Task Logout(string authId)
        {
            var picker = GetPicker(authId);
            return picker == null ? Task.Factory.CompletedTask() : picker.Logout();
        }

        /// <summary>
        /// Signs the account in, pumping the window's messages meanwhile; true once it is signed in.
        /// </summary>
        public bool Login(int creatorId, string authId, string nickName, IntPtr owner)
        {
            var picker = GetPicker(creatorId, authId);
            if (picker == null)
                return false;
            if (!picker.IsAuthorized)
            {
                var task = picker.Login();
                try
                {
                    task.WaitWithMsgPump();
                }
                catch (AggregateException)
                {
                    return false;
                }
            }
            return picker.IsAuthorized;
        }

        public Task<Picker> CreateNewAccount(IntPtr owner, int creatorId)
        {
            return CreateNewAccount(creatorId);
        }

        public Task<Picker> CreateNewAccount(IntPtr owner, int creatorId, string authId, string nickName)
        {
            return CreateNewAccount(creatorId);
        }

        /// <summary>
        /// For records kept before accounts had ids (recent archives, pins): the provider's first
        /// account stands for it. False when the provider has no account.
        /// </summary>
        public bool GetPickerInfoForCompatibility(int creatorId, IntPtr owner, bool silent, out string authId, out string nickName)
        {
            authId = null;
            nickName = null;
            var creator = GetPickerCreator(creatorId);
            var picker = creator == null ? null : creator.GetPickers().FirstOrDefault();
            if (picker == null)
                return false;
            authId = picker.PickerAuthId;
            nickName = picker.AuthNickName;
            return true;
        }

        public PickerType GetPickerType(int creatorId)
        {
            var creator = GetPickerCreator(creatorId);
            return creator == null ? PickerType.Internal : creator.PickerType;
        }

        /// <summary>
        /// The text that names an account: the provider's short name, with the account's nickname
        /// when it has one ("Google Drive: work").
        /// </summary>
        public string GetPickerDisplayInfo(int creatorId, string authId, string nickName)
        {
            var creator = GetPickerCreator(creatorId);
            string name = creator == null ? string.Empty : creator.ShortDesc;
            return string.IsNullOrEmpty(nickName) ? name : name + ": " + nickName;
        }

        /// <summary>
        /// Whether the account can be used: it is signed in, or (unless silent) signs in now.
        /// </summary>
        public bool ValidatePicker(Picker picker, IntPtr owner, bool silent)
        {
            if (picker.IsAuthorized)
                return true;
            return !silent && Login(picker.PickerCreatorId, picker.PickerAuthId, picker.AuthNickName, owner);
        }
    }
}
