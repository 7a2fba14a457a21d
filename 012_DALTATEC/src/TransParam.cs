using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DALTATEC.Tests")]

namespace DALTATEC
{
    /// <summary>
    /// Parameters of one combine run; holds what is needed to recreate the cloud picker's callback
    /// object (see TransParamExtension).
    /// </summary>
    public class TransParam
    {
        public IntPtr PickerCallbackContent { get; set; }

        public string PickerCallbackACTCTX { get; set; }

        public Guid PickerCallbackCLSID { get; set; }
    }
}
