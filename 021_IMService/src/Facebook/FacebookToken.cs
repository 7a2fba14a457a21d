using SecureStringOperations;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService.Facebook
{
    //
    // This class stores the retrieves for Facebook authorization service.
    //
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    struct FacebookToken
    {
        /// <summary>
        /// Filled by hand, not by a DataContract serializer; expires is an int, whose unit is not
        /// shown here.
        /// </summary>
        public MelveRix accessToken;
        public int expires;
    }
}
