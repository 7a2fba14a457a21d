/*
 * Stores per-profile settings in the registry and keeps an in-memory working copy of the selected
 * contacts. GlobalOptionsData treats each subkey of the supplied key as a profile holding an auth
 * id, a nickname, a protected refresh token and a multi-string list of contact ids. It keeps the
 * current profile name in the key's default value. CommonGlobalOptionsData and
 * CommonPrivateOptionsData both serialize through UtilsFormatter, passing the auth-id-to-profile
 * map with a contact getter or setter. The global one reads and writes the registry directly,
 * while the private one edits a dictionary copied at construction and forwards only refresh-token
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IMService;
using Microsoft.Win32;
using SecureStringOperations;
using System.Security.Cryptography;

namespace IMClient
{
    public interface IOptionsData
    {
        bool IsOptionsDataSet();
        string SerializeOptionsData();
        bool DeserializeOptionsData(string str);
        string[] GetSelectedContacts(string profile);
        void SetSelectedContacts(string profile, string[] contactIDs);
        MelveRix GetRefreshToken(string profile);
        void SetRefreshToken(string profile, MelveRix refreshToken);
    }

    // let the common option data inherit from this one.
    public abstract class GlobalOptionsData : IOptionsData
    {
        #region constructor and destructor

        /// <summary>
        /// These are the value names stored under each profile subkey; the profile name itself is
        /// the subkey name.
        /// </summary>
        private const string SELECTED_CONTACTS = "SelectedContacts";
        private const string NicknameStringValue = "Nickname";
        private const string AuthIdStringValue = "AuthId";
        private const string TokenStringValue = "Token";

        public abstract string SerializeOptionsData();
        public abstract bool DeserializeOptionsData(string data);
        private RegistryKey _regKey;

        public GlobalOptionsData(RegistryKey regKey)
        {
            _regKey = regKey;
        }
        #endregion

        #region IOptionData interface implementation

        /// <summary>
        /// Returns true as soon as any profile subkey holds a non-empty SelectedContacts list, and
        /// false when there are no profiles.
        /// </summary>
        public bool IsOptionsDataSet()
        {
            foreach (var profile in GetAllAuthorizedProfiles())
            {
                if (IsOptionsDataSet(profile)) return true;
            }
            return false;
        }
 
        private bool IsOptionsDataSet(string profile)
        {
            return GetSelectedContacts(profile).Length != 0;
        }
        #endregion
        public string[] GetAllAuthorizedProfiles()
        {
            List<string> profileList = new List<string>();
            var subKeys = _regKey.GetSubKeyNames();
            if (subKeys.Length != 0)
            {
                foreach (var subKey in subKeys)
                {
                    profileList.Add(subKey);
                }
            }
            return profileList.ToArray();
        }
        internal Dictionary<string, string> GetAllAuthorizedAuthIdWithProfiles()
        {
            // Maps each stored auth id to its profile. Profiles without an AuthId are skipped, and
            // two profiles sharing one auth id make Add throw ArgumentException.
            Dictionary<string, string> map = new Dictionary<string, string>();
            var subKeys = _regKey.GetSubKeyNames();
            foreach (var subKey in subKeys)
            {
                string auth = GetAuthId(subKey);
                if (auth != string.Empty)
                {
                    map.Add(auth, subKey);
                }
            }
            return map;
        }
        public string GetAuthId(string profile)
        {
            // OpenSubKey does not create anything, so a missing profile yields an empty string
            // instead of a new subkey.
            using (var subKey = _regKey.OpenSubKey(profile))
            {
                if (subKey == null)
                {
                    return string.Empty;
                }
                return subKey.GetValue(AuthIdStringValue) as string ?? string.Empty;
            }
        }

        public void SetAuthId(string profile, string authid)
        {
            // CreateSubKey opens the profile or creates it, so writing a value here also makes the
            // profile appear in GetAllAuthorizedProfiles.
            using (var subKey = _regKey.CreateSubKey(profile))
            {
                subKey.SetValue(AuthIdStringValue, authid);
            }
        }

        public string GetNickname(string profile)
        {
            using (var subKey = _regKey.OpenSubKey(profile))
            {
                if(subKey == null)
                {
                    return string.Empty;
                }
                return subKey.GetValue(NicknameStringValue) as string ?? string.Empty;
            }
        }

        public void SetNickname(string profile, string nickname)
        {
            using (var subKey = _regKey.CreateSubKey(profile))
            {
                subKey.SetValue(NicknameStringValue, nickname);
            }
        }

        public MelveRix GetRefreshToken(string profile)
        {
            using (var subKey = _regKey.OpenSubKey(profile))
            {
                if (subKey == null)
                    return null;

                string encodedStr = subKey.GetValue(TokenStringValue) as string;
                if (encodedStr == null)
                    return null;
                // The stored text is base64 of the token's UTF-8 bytes encrypted with DPAPI for
                // the current user. Bad base64, data protected by another user or a failed
                // conversion all come back as null.
                try
                {
                    return MelveRix.UTF8ByteArrayToMelveRix(ProtectedData.Unprotect(Convert.FromBase64String(encodedStr), null, DataProtectionScope.CurrentUser));
                }
                catch
                {
                    return null;
                }
            }
        }

        public void SetRefreshToken(string profile, MelveRix refreshToken)
        {
            // A null token clears the profile's contact list and then removes its whole subkey.
            // SetSelectedContacts creates the subkey if it is missing, so DeleteSubKey, which
            // throws for a missing key, always finds it.
            if (refreshToken != null)
            {
                string encodedStr = Convert.ToBase64String(ProtectedData.Protect(refreshToken.ToUTF8ByteArray(), null, DataProtectionScope.CurrentUser));

                using (var subKey = _regKey.CreateSubKey(profile))
                {
                    subKey.SetValue(TokenStringValue, encodedStr);
                }
            }
            else
            {
                //  clear selected contacts
                SetSelectedContacts(profile, null);

                //  delete the whole profile.
                _regKey.DeleteSubKey(profile);
            }
        }

        /// <summary>
        /// The profile in use is kept in the key's unnamed default value; this returns null when
        /// none was saved or the value is not a string.
        /// </summary>
        public string RegGetProfile()
        {
            return _regKey.GetValue(null) as string;
        }

        public void RegSaveProfile(string profile)
        {
            _regKey.SetValue(null, profile);
        }

        public string[] GetSelectedContacts(string profile)
        {
            using (var subKey = _regKey.OpenSubKey(profile))
            {
                if (subKey == null)
                {
                    return new string[0];
                }
                // A value stored with a type other than multi-string also reads back as an empty
                // array.
                return subKey.GetValue(SELECTED_CONTACTS) as string[] ?? new string[0];
            }
        }

        // friendIDs is a set of SEID ids.
        public void SetSelectedContacts(string profile, string[] friendIDs)
        {
            using (var subKey = _regKey.CreateSubKey(profile))
            {
                if (friendIDs != null)
                {
                    // The list is stored as REG_MULTI_SZ so GetSelectedContacts can read it back
                    // as string[]; an empty array writes an empty list rather than removing the
                    // value.
                    subKey.SetValue(SELECTED_CONTACTS, friendIDs, RegistryValueKind.MultiString);
                    return;
                }
                // Null removes the value, and passing false stops DeleteValue from throwing when
                // the value is already absent; the profile subkey itself stays.
                subKey.DeleteValue(SELECTED_CONTACTS, false);
            }
        }

        private bool CheckProfileExist(string profile)
        {
            var subKeys = _regKey.GetSubKeyNames();
            if (subKeys.Length != 0)
            {
                foreach (var subKey in subKeys)
                {
                    if (profile == subKey)
                        return true;
                }
            }
            return false;
        }
    }


    class CommonGlobalOptionsData : GlobalOptionsData
    {
        #region Constructor.
        public CommonGlobalOptionsData(RegistryKey regKey)
            : base(regKey)
        { }
        #endregion

        #region IOptionData interface implementation

        public override string SerializeOptionsData()
        {
            // Passes the registry-backed GetSelectedContacts as the contact lookup, together with
            // the auth-id map read now.
            return UtilsFormatter.SerializeData(GetAllAuthorizedAuthIdWithProfiles(), GetSelectedContacts);
        }

        public override bool DeserializeOptionsData(string data)
        {
            // Deserialized contact lists go straight to the registry through SetSelectedContacts.
            return UtilsFormatter.DeserializeData(data, GetAllAuthorizedAuthIdWithProfiles(), SetSelectedContacts);
        }
        #endregion
    }

    class CommonPrivateOptionsData : IOptionsData
    {
        #region Constructor.
        /// <summary>
        /// Copies every profile's list once. Later registry changes are not seen here, and edits
        /// through this object change only its dictionary.
        /// </summary>
        public CommonPrivateOptionsData(GlobalOptionsData globalOptionsData)
        {
            _globalOptionsData = globalOptionsData;
            _selectedContactsMap = new Dictionary<string, string[]>();
            foreach (var profile in _globalOptionsData.GetAllAuthorizedProfiles())
            {
                // Clone gives this object its own array, separate from the one returned by the
                // registry read.
                _selectedContactsMap.Add(profile, _globalOptionsData.GetSelectedContacts(profile).Clone() as string[]);
            }
        }
        #endregion

        #region Properties.

        readonly GlobalOptionsData _globalOptionsData;

        private Dictionary<string, string[]> _selectedContactsMap;

        public Dictionary<string, string[]> OptionData
        {
            get { return _selectedContactsMap; }
        }

        #endregion

        #region IOptionData interface implementation.
        /// <summary>
        /// Tokens are not buffered: both token calls go straight to the registry through the global
        /// object.
        /// </summary>
        public MelveRix GetRefreshToken(string profile)
        {
            return _globalOptionsData.GetRefreshToken(profile);
        }

        public void SetRefreshToken(string profile, MelveRix refreshToken)
        {
            _globalOptionsData.SetRefreshToken(profile, refreshToken);
        }

        /// <summary>
        /// Checks the in-memory lists only, so it reflects unsaved edits rather than the registry.
        /// </summary>
        public bool IsOptionsDataSet()
        {
            foreach (var pair in _selectedContactsMap)
            {
                if (pair.Value.Length != 0) return true;
            }
            return false;
        }

        public string SerializeOptionsData()
        {
            // Auth ids still come from the registry, but the contacts come from the in-memory map.
            return UtilsFormatter.SerializeData(_globalOptionsData.GetAllAuthorizedAuthIdWithProfiles(), GetSelectedContacts);
        }

        public bool DeserializeOptionsData(string str)
        {
            return UtilsFormatter.DeserializeData(str, _globalOptionsData.GetAllAuthorizedAuthIdWithProfiles(), SetSelectedContacts);
        }

        /// <summary>
        /// Returns the stored array itself rather than a copy, so changing its elements changes
        /// this object's data.
        /// </summary>
        public string[] GetSelectedContacts(string profile)
        {
            if (_selectedContactsMap.ContainsKey(profile))
            {
                return _selectedContactsMap[profile];
            }
            return new string[0];
        }

        public void SetSelectedContacts(string profile, string[] contactIDs)
        {
            // Null is kept as an empty array, unlike the registry version, which deletes the
            // value. The indexer also adds profiles that were not present at construction.
            if (contactIDs == null)
                contactIDs = new string[0];
            _selectedContactsMap[profile] = contactIDs;
        }

        /// <summary>
        /// Clear empties the old dictionary for anyone still holding it through OptionData.
        /// Afterwards both objects share one dictionary, so later edits through either are visible
        /// to both. Passing this same object changes nothing.
        /// </summary>
        public void Reset(CommonPrivateOptionsData optionData)
        {
            if (this != optionData)
            {
                _selectedContactsMap.Clear();
                _selectedContactsMap = optionData.OptionData;
            }
        }

        #endregion

    }
}
