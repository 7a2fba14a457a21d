/*
 * Collects every string a native file dialog passes to its callback, in call order, and answers 1
 * each time. The delegate is kept in a field next to the list it fills.
 */
using System.Collections.Generic;
using MiraTia;
using MiraTia.API;

namespace MiraTia.API
{
    public class SelectFileDialogInfo
    {
        internal List<string> files;
        internal NativeMethods.StoreStringHandle callback;
        public SelectFileDialogInfo()
        {
            files = new List<string>();
            callback = SelectFileDialogCallback;
        }

        private int SelectFileDialogCallback(string s)
        {
            files.Add(s);
            return 1;
        }
    }
}
