using System;
using DALTATEC;
using Xunit;

namespace DALTATEC.Tests
{
    public class PickerCallbackTests
    {
        // The combine run keeps the picker's callback on its TransParam and rebuilds it only when
        // both the manifest source and the content handle are there.
        [Fact]
        public void CallbackIsKeptAndNotRebuiltWithoutActivationContext()
        {
            var clsid = Guid.NewGuid();
            var tp = new TransParam();
            tp.SetPickerCallback(0x1234, "", clsid);
            Assert.Equal(new IntPtr(0x1234), tp.PickerCallbackContent);
            Assert.Equal(clsid, tp.PickerCallbackCLSID);
            Assert.Null(tp.GetPickerCallback());

            tp.SetPickerCallback(0, @"C:\picker\picker.dll", clsid);
            Assert.Null(tp.GetPickerCallback());
        }
    }
}
