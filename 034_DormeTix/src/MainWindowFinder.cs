/*
 * Collects top-level windows that have no owner, whose class name matches case-insensitively and,
 * when a title is given, whose title matches exactly. Matches are found by enumerating every
 * top-level window through a native callback. The filters are stored in fields for the callback to
 * read, and matches are appended to the public hwndList that FindMainWindow returns. That list is
 * never cleared, so repeated calls on one instance accumulate results.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace DormeTix
{
    public class MainWindowFinder
    {
        private string className;
        private string windowTitle;

        public List<IntPtr> hwndList = new List<IntPtr>();

        public List<IntPtr> FindMainWindow(string className, string windowTitle)
        {
            this.className = className?.ToLower();
            this.windowTitle = windowTitle;
            NativeMethods.EnumThreadWindowsCallback callBackPtr = new NativeMethods.EnumThreadWindowsCallback(EnumWindowsCallback);
            NativeMethods.EnumWindows(callBackPtr, IntPtr.Zero);
            // Keeps the delegate from being collected while native code may still call it during
            // enumeration.
            GC.KeepAlive(callBackPtr);
            return hwndList;
        }

        private bool IsMainWindow(IntPtr handle)
        {
            // A non-zero owner means the window is owned, such as a dialog owned by another
            // window, so it is excluded.
            if (NativeMethods.GetWindow(new HandleRef(this, handle), NativeMethods.GW_OWNER) != (IntPtr)0)
            {
                return false;
            }

            return true;
        }

        private bool EnumWindowsCallback(IntPtr handle, IntPtr extraParameter)
        {
            if (IsMainWindow(handle))
            {
                bool match = true;

                if (!string.IsNullOrEmpty(className))
                {
                    StringBuilder classNameBuilder = new StringBuilder(256);
                    NativeMethods.GetClassName(handle, classNameBuilder, classNameBuilder.Capacity);
                    if (classNameBuilder.ToString().ToLower() != className)
                    {
                        match = false;
                    }
                }

                if (match && !string.IsNullOrEmpty(windowTitle))
                {
                    string windowText = NativeMethods.GetWindowTitle(handle);
                    if (NativeMethods.GetWindowTitle(handle) != windowTitle)
                    {
                        match = false;
                    }
                }

                if (match == true)
                {
                    hwndList.Add(handle);
                    
                }

            }
            // Returning true continues enumeration through all windows.
            return true;
        }
    }
}
