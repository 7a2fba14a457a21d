using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace RecipientClient.LDAP
{
    /// <summary>
    /// Directory sign-in: server (host or host:port; an administrator's predefined server fills it
    /// in), domain (e.g. corp.example.com), user name and password.
    /// </summary>
    internal class LDAPLoginForm : DialogLoginForm
    {
        public LDAPLoginForm(Func<string[], CancellationToken, Task<string>> loginAction, RegistryKey globalKey, string name,
            string enterprisePreDefineInfo, string hintAuthData)
            : base(loginAction, name, new[] { Resource.SERVER_LABEL, Resource.DOMAIN_LABEL, Resource.USER_LABEL, Resource.PASSWORD_LABEL },
                new[] { false, false, false, true }, new[] { enterprisePreDefineInfo, null, hintAuthData, null })
        {
        }
    }
}
