/*
 * Describes an extra service that logs in, optionally with a refresh token, reports account info
 * and exposes its current tokens.
 */
using System.Threading.Tasks;

namespace RecipientService
{
    public interface IExtraRecipientService
    {
        Task ExtraLoginExtension(bool silentMode, string email, SecureStringOperations.MelveRix refreshToken);

        Task<AccountInfo> ExtraGetAccountInfo();

        SecureStringOperations.MelveRix GetExtraRefreshToken();

        SecureStringOperations.MelveRix GetExtraAccessToken();
    }
}
