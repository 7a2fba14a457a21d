using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using SecureStringOperations;

namespace RecipientClient.ExchangeContacts
{
    /// <summary>
    /// Exchange sign-in: e-mail address, password and the server's EWS address (empty: found by
    /// autodiscovery; an administrator's predefined server fills it in). The password goes to the
    /// login as Base64, the form the service stores and decodes.
    /// </summary>
    internal class ExchangeLoginForm : DialogLoginForm
    {
        public ExchangeLoginForm(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction, RegistryKey globalKey, string name,
            string enterprisePreDefineInfo, MelveRix hintAuthData)
            : base((loginData, cancellationToken) => loginAction(new[] { loginData[0], loginData[1].ToBase64(), loginData[2] }, cancellationToken),
                name, new[] { Resource.EMAIL_LABEL, Resource.PASSWORD_LABEL, Resource.SERVER_LABEL }, new[] { false, true, false },
                new[] { hintAuthData == null ? null : hintAuthData.ToString(), null, enterprisePreDefineInfo })
        {
        }
    }
}
