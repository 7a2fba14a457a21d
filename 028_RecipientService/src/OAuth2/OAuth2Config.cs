/*
 * Holds the read-only OAuth2 settings used by OAuth2BaseService: endpoints, redirect URLs, client
 * credentials, scope, window size and mode flags. Every constructor ends up chaining to the first
 * one, which sets scope to empty and localPort to -1. The overloads that take scopes join them
 * with single spaces, and the last overload sets a fixed local port.
 */
using System;
using System.Text;

namespace RecipientService.OAuth2
{
    public class OAuth2Config
    {

        /// <summary>
        /// Used as the redirect in title mode, both in the request and when the code is completed.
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
        /// Values below 1 let the auth handler choose the port.
        /// </summary>
        public readonly int localPort;
        public readonly int width;
        public readonly int height;
        public readonly bool external;
        public readonly bool silent;

        /// <summary>
        /// successURL and localURL stay null here, so external sign-in runs its own listener
        /// instead of using successURL.
        /// </summary>
        public OAuth2Config(string authURL, string tokenURL, string oobURL, string callbackURL, string clientId, SecureStringOperations.MelveRix secret,string extraAuthParam, int width, int height, bool external, bool silent)
        {
            this.authURL = authURL;
            this.tokenURL = tokenURL;
            this.oobURL = oobURL;
            this.callbackURL = callbackURL;
            this.clientId = clientId;
            this.secret = secret;
            this.scope = String.Empty;
            this.extraAuthParam = extraAuthParam;
            this.localPort = -1;
            this.width = width;
            this.height = height;
            this.external = external;
            this.silent = silent;
        }

        public OAuth2Config(string authURL, string tokenURL, string oobURL, string callbackURL, string successURL, string localURL, string clientId, SecureStringOperations.MelveRix secret, string extraAuthParam, string[] scopes, int width, int height, bool external, bool silent)
            : this(authURL, tokenURL, oobURL, callbackURL, clientId, secret, extraAuthParam, width, height, external, silent)
        {
            this.successURL = successURL;
            this.localURL = localURL;
            var sb = new StringBuilder();
            foreach (var scope in scopes)
            {
                sb.Append(scope);
                sb.Append(' ');
            }
            // The trailing space is dropped, and Math.Max covers an empty array. For example,
            // {"a","b"} gives "a b", and {} gives "".
            this.scope = sb.ToString(0, Math.Max(0, sb.Length - 1));
        }

        /// <summary>
        /// Passes an empty extraAuthParam and leaves successURL and localURL null.
        /// </summary>
        public OAuth2Config(string authURL, string tokenURL, string oobURL, string callbackURL, string clientId, SecureStringOperations.MelveRix secret, string[] scopes, int width, int height, bool external, bool silent)
            : this(authURL, tokenURL, oobURL, callbackURL, clientId, secret, String.Empty, width, height, external, silent)
        {
            var sb = new StringBuilder();
            foreach (var scope in scopes)
            {
                sb.Append(scope);
                sb.Append(' ');
            }
            this.scope = sb.ToString(0, Math.Max(0, sb.Length - 1));
        }

        public OAuth2Config(string authURL, string tokenURL, string oobURL, string callbackURL, string clientId, SecureStringOperations.MelveRix secret, string[] scopes, int width, int height, bool external, bool silent, int localPort)
            : this(authURL, tokenURL, oobURL, callbackURL, clientId, secret, scopes, width, height, external, silent)
        {
            // Replaces the -1 default that the chained constructors set.
            this.localPort = localPort;
        }
    }
}
