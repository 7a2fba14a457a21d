using IMClient;

namespace IMClient
{
    /// <summary>
    /// Options are keyed by the signed-in profile, so each account keeps its own refresh token and
    /// selected contacts. Refresh tokens pass as secure strings rather than plain strings. The
    /// whole cache can be turned into one string and read back. Deserializing reports failure
    /// through its return value instead of throwing.
    /// </summary>
    public interface IOptionsData
    {
        /// <summary>
        /// Get the refreshToken by profile.
        /// </summary>
        /// <param name="profile">The account of signing in IM client.</param>
        /// <returns>Sting of refreshToken.</returns>
        SecureStringOperations.MelveRix GetRefreshToken(string profile);
        /// <summary>
        /// Save the refreshToken sting by profile.
        /// </summary>
        /// <param name="profile">The account of signing in IM client.</param>
        /// <param name="refreshToken">Refresh token sting.</param>
        void SetRefreshToken(string profile, SecureStringOperations.MelveRix refreshToken);
        /// <summary>
        /// Get the selected contacts by profile.
        /// </summary>
        /// <param name="profile">The account of signing in IM client.</param>
        /// <returns>Selected contacts string list.</returns>
        string[] GetSelectedContacts(string profile);
        /// <summary>
        /// Set the selected contacts by profile.
        /// </summary>
        /// <param name="profile">The account of signing in IM client.</param>
        /// <param name="contacts">Selected contacts string list.</param>
        void SetSelectedContacts(string profile, string[] contacts);
        
        /// <summary>
        /// Indicate whether option data already is set.
        /// </summary>
        /// <returns>Return true if option data is set, while return false.</returns>
        bool IsOptionsDataSet();
        /// <summary>
        /// According to cache data, serialize options data to string.
        /// </summary>
        /// <returns>Return string that is serialized from option data cache.</returns> 
        string SerializeOptionsData();
        /// <summary>
        /// According to string, deserialize the options from string. 
        /// </summary>
        /// <param name="data">Serialized options string.</param>
        /// <returns>Return true if deserializing successfully, while return false.</returns>
        bool DeserializeOptionsData(string data);
    }


}
