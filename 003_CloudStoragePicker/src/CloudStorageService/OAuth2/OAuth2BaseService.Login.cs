using System.Threading.Tasks;
using CloudStorageService;

namespace RecipientService.OAuth2
{
    /// <summary>
    /// The member of OAuth2BaseService that its sign-in modes call and its own file lacks: each
    /// service exchanges the code it was given for its tokens.
    /// </summary>
    public abstract partial class OAuth2BaseService
    {
        protected abstract void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, SecureStringOperations.MelveRix code, string callbackURL, bool isExtraLogin);
    }
}
