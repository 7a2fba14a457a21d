/*
 * Holds the fixed settings for one OAuth 2.0 provider: endpoints, client credentials, scope
 * string, window size and flags, all read-only once built. Every constructor chains to the first
 * one, which sets scope to empty and localPort to -1. The scope-taking constructors then replace
 * scope with the array joined by single spaces. Only the last constructor sets successURL and
 * localURL, so they stay null otherwise.
 */
using System.Windows.Forms;
using System.Text;

namespace IMService.OAuth2
{
    class OAuth2Config
    {
        /// <summary>
        /// The out-of-band redirect URI, for flows where the code is shown to the user instead of
        /// being sent to a callback.
        /// </summary>
        public const string OOB = "urn:ietf:wg:oauth:2.0:oob";
        public readonly string authURL;
        public readonly string tokenURL;
        public readonly string oobURL;

        public readonly string callbackURL;
        public readonly string successURL;
        public readonly string localURL;

        public readonly string clientId;
        public readonly SecureStringOperations.MelveRix secret;
        public readonly string scope;
        public readonly string extraAuthParam;

        /// <summary>
        /// Stays -1 unless the constructor that takes localPort is used.
        /// </summary>
        public readonly int localPort;

        public readonly int width;
        public readonly int height;
        public readonly bool external;
        public readonly bool silent;

        public OAuth2Config(string authURL, string tokenURL, string oobURL, string callbackURL, string clientId, SecureStringOperations.MelveRix secret, string extraAuthParam, int width, int height, bool external, bool silent)
        {
            this.authURL = authURL;
            this.tokenURL = tokenURL;
            this.oobURL = oobURL;
            this.callbackURL = callbackURL;
            this.clientId = clientId;
            this.secret = secret;
            this.scope = string.Empty;
            this.extraAuthParam = extraAuthParam;
            this.localPort = -1;
            this.width = width;
            this.height = height;
            this.external = external;
            this.silent = silent;
        }

        public OAuth2Config(string authURL, string tokenURL, string oobURL, string callbackURL, string clientId, SecureStringOperations.MelveRix secret, string[] scopes, string extraAuthParam, int width, int height, bool external, bool silent)
            : this(authURL, tokenURL, oobURL, callbackURL, clientId, secret, extraAuthParam, width, height, external, silent)
        {
            StringBuilder scopeBuilder = new StringBuilder();
            foreach(var scope in scopes)
            {
                scopeBuilder.Append(scope);
                scopeBuilder.Append(' ');
            }
            // Each scope is followed by a space, so the last character is dropped:
            // {"read","write"} builds "read write " and stores "read write", and an empty array
            // stores an empty string.
            this.scope = scopeBuilder.Length > 0 ? scopeBuilder.ToString(0, scopeBuilder.Length - 1) : string.Empty;
        }

        public OAuth2Config(string authURL, string tokenURL, string oobURL, string callbackURL, string clientId, SecureStringOperations.MelveRix secret, string[] scopes, string extraAuthParam, int width, int height, bool external, bool silent, int localPort)
            : this(authURL, tokenURL, oobURL, callbackURL, clientId, secret, scopes, extraAuthParam, width, height, external, silent)
        {
            this.localPort = localPort;
        }

        /// <summary>
        /// Parameter order differs from the other constructors: extraAuthParam comes before scopes
        /// here. Scopes are joined as in the scopes constructor, but localPort stays -1.
        /// </summary>
        public OAuth2Config(string authURL, string tokenURL, string oobURL, string callbackURL, string successURL, string localURL, string clientId, SecureStringOperations.MelveRix secret, string extraAuthParam, string[] scopes, int width, int height, bool external, bool silent)
            : this(authURL, tokenURL, oobURL, callbackURL, clientId, secret, extraAuthParam, width, height, external, silent)
        {
            this.successURL = successURL;
            this.localURL = localURL;
            StringBuilder scopeBuilder = new StringBuilder();
            foreach(var scope in scopes)
            {
                scopeBuilder.Append(scope);
                scopeBuilder.Append(' ');
            }
            this.scope = scopeBuilder.Length > 0 ? scopeBuilder.ToString(0, scopeBuilder.Length - 1) : string.Empty;
        }
    }
}
