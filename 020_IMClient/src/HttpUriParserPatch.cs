/*
 * Adjusts process-wide networking settings. Patch() first adds TLS 1.2 to the allowed protocols,
 * but only when it is missing, the installed framework reports 4.6 or later and the runtime major
 * version is 4. It then clears two flag bits on the built-in parsers for the http and https
 * schemes. The per-scheme step reaches UriParser internals by reflection and returns false rather
 * than throwing when those members are absent or any call fails.
 */
using System;
using System.Net;
using System.Reflection;

using IMService;


namespace IMClient
{
    static class HttpUriParserPatch
    {
        public static void Patch()
        {
            if (((ServicePointManager.SecurityProtocol & SecurityProtocolType.Tls12) != SecurityProtocolType.Tls12)
                && Utils.GetNetVersion() >= 4.6
                && System.Environment.Version.Major == 4)
            {
                try
                {
                    // Setting this property can throw; the catch swallows the failure so the
                    // parser changes below still run.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                }
                catch (Exception ex)
                {
                    var exx = ex.InnerException;
                }
            }

            Patch("http");
            Patch("https");
        }

        private static bool Patch(string scheme)
        {
            try
            {
                Type type = typeof(UriParser);

                MethodInfo getSyntax = type.GetMethod("GetSyntax", BindingFlags.NonPublic | BindingFlags.Static);
                FieldInfo flagsField = type.GetField("m_Flags", BindingFlags.Instance | BindingFlags.NonPublic);

                if (getSyntax == null || flagsField == null)
                    return false;

                object uriParser = getSyntax.Invoke(null, new object[] { scheme });
                if (uriParser == null)
                    return false;

                int flagsValue = (int)flagsField.GetValue(uriParser);

                const int CanonicalizeAsFilePath = 0x1000000 | 0x2000000;
                if ((flagsValue & CanonicalizeAsFilePath) != 0)
                {
                    flagsField.SetValue(uriParser, flagsValue & ~CanonicalizeAsFilePath);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
