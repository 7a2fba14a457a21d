/*
 * Wraps a native extensions library that ships as a 32-bit and a 64-bit DLL with the same exports,
 * and picks the matching import on each call from the pointer size of the running process. Init
 * creates and initializes a manager handle, Deinit tears it down, and it lives in one static
 * field. Most public methods pass that handle as the first native argument, so they depend on Init
 * having run first. The methods cover cloud provider sign-in, provider enumeration and profiles,
 * selecting and running transforms in several stages, per-provider options data, uploads, and a
 * picker that returns share links. Native strings, bitmaps and lists are copied into managed
 * strings, images and lists before a method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using MiraTia.Utils;

namespace MiraTia.API
{
    /// <summary>
    /// Static and process-wide: every caller shares the single manager field, and nothing here
    /// locks around reads or writes of it.
    /// </summary>
    public static class WXFLibApi
    {
        
        /// <summary>
        /// IntPtr.Zero means no manager exists. Init checks for it so it never creates a second
        /// manager, and Deinit writes Zero back. Any method called while the field is Zero passes a
        /// zero handle to the native library.
        /// </summary>
        private static IntPtr manager = IntPtr.Zero;

        /// <summary>
        /// Capacity in characters of the StringBuilder that GetShareLink hands to GetSharedURI for
        /// each picked item's file name. The marshaler allocates a native buffer of this size for
        /// the call.
        /// </summary>
        private const int MAX_FNAME_LEN = 257;
        /// <summary>
        /// Capacity in characters of the StringBuilder that receives each share link from
        /// GetSharedURI. The same builder is reused for every item of the loop.
        /// </summary>
        private const int MAX_URI_LEN = 301;

        /// <summary>
        /// Creates the manager once and points it at a per-product registry key. A second call
        /// while a manager exists returns at once, so a different registryProduct passed later has
        /// no effect until Deinit clears the field.
        /// </summary>
        public static void Init(string registryProduct)
        {
            if (manager != IntPtr.Zero)
            {
                return;
            }

            // The manager has to exist before InitManager runs, because InitManager takes its
            // handle as the first argument.
            manager = CreateWzExtensionsManager();
            // The root key constant is larger than int.MaxValue, so unchecked wraps it to the
            // negative int -2147483647. The IntPtr(int) conversion then sign-extends it in a
            // 64-bit process to 0xFFFFFFFF80000001. The subkey is built from the product name:
            // registryProduct "Reader" gives a path ending in "\Reader\WXF" under a fixed vendor
            // segment.
            InitManager(manager, (IntPtr)unchecked((int)0x80000001), @"Software\Northwind Labs\" + registryProduct + @"\WXF");
        }

        /// <summary>
        /// Deinit runs before DeleteWzExtensionsManager because it still uses the manager handle,
        /// and that handle is gone once it is deleted. The field is cleared afterwards, so a later
        /// Init makes a new manager.
        /// </summary>
        public static void Deinit()
        {
            DeinitManager(manager);

            DeleteWzExtensionsManager(manager);
            manager = IntPtr.Zero;
        }

        /// <summary>
        /// Hands out the shared handle without passing ownership, because Deinit still deletes it.
        /// After Deinit, a copy a caller kept refers to a deleted manager, while this method
        /// returns Zero.
        /// </summary>
        public static IntPtr GetWzExtensionManager()
        {
            return manager;
        }

        /// <summary>
        /// Passes the string to the manager as UTF-16 because of CharSet.Unicode on the import.
        /// GetProviderTarget reads a string back through the same manager.
        /// </summary>
        public static void SetProviderTarget(String strTarget)
        {
            // This branch on process bitness repeats in nearly every wrapper below. Is32Bit gives
            // the same answer for the whole life of the process, and P/Invoke loads a DLL only
            // when one of its imports is first called. So only the DLL for the process's own
            // bitness is ever loaded.
            if (NativeMethods.Is32Bit())
                NativeMethods.SetProviderTarget32(manager, strTarget);
            else
                NativeMethods.SetProviderTarget64(manager, strTarget);
        }

        public static String GetProviderTarget()
        {
            // Holds the raw native pointer until it is turned into a managed string.
            IntPtr ptr;
            if (NativeMethods.Is32Bit())
                ptr = NativeMethods.GetProviderTarget32(manager);
            else
                ptr = NativeMethods.GetProviderTarget64(manager);

            // The native side returns a pointer to a null-terminated UTF-16 string. PtrToStringUni
            // copies it into a managed string and returns null when the pointer is Zero. The
            // pointer is not freed here, so its memory stays with the native library.
            return Marshal.PtrToStringUni(ptr); 
        }

        /// <summary>
        /// Collects file paths from the manager through output buffers allocated here, one
        /// unmanaged buffer per slot. The native call fills the slots and reports how many it used.
        /// Those slots are copied into the returned list and their buffers freed.
        /// </summary>
        public static List<string> GetTargetFile(int fileNumber)
        {
            int size = 0;
            // Characters per slot. Each buffer is maxPathLength * 2 bytes because UTF-16 uses two
            // bytes per character, so 260 characters take 520 bytes.
            int maxPathLength = 260;

            // A negative fileNumber makes the array allocation throw OverflowException before any
            // unmanaged memory is touched.
            IntPtr[] arr = new IntPtr[fileNumber];
            for (int i = 0; i < fileNumber; i++)
            {
                arr[i] = Marshal.AllocHGlobal(maxPathLength * 2);
            }
            // Pinning keeps the GC from moving the pointer array while native code reads it.
            // AddrOfPinnedObject gives the address of element 0, so the native side sees a
            // contiguous array of pointers to wide-character buffers.
            GCHandle gch = GCHandle.Alloc(arr, GCHandleType.Pinned);
            IntPtr pptr = gch.AddrOfPinnedObject();
            List<String> files = new List<string>();

            // maxPathLength goes along so the native side knows each slot's capacity in
            // characters. The export writes paths into the slots and sets size through the out
            // parameter.
            if (NativeMethods.Is32Bit())
                NativeMethods.GetTargetFile32(manager, pptr, out size, maxPathLength);
            else
                NativeMethods.GetTargetFile64(manager, pptr, out size, maxPathLength);

            // Reads only the first size slots, each as a UTF-16 string up to its terminator, and
            // frees each buffer right after copying it. Example: fileNumber 3 and a reported size
            // of 3 return three paths, read from arr[0], arr[1] and arr[2]. The loop indexes arr
            // directly, so a reported size above fileNumber throws IndexOutOfRangeException.
            for (int i = 0; i < size; i++)
            {
                files.Add(Marshal.PtrToStringUni(arr[i]));
                Marshal.FreeHGlobal(arr[i]);
            }

            // Unpinning has to wait until the native call has returned, because until then native
            // code may still read the pointer array at its pinned address.
            gch.Free();
            return files;
        }

        /// <summary>
        /// Forwards sso and spid to the manager with the capability fixed to SPC_TRANSFORM, so this
        /// wrapper cannot address any other capability.
        /// </summary>
        public static bool SelectProviders(WzSetSelectedOptions sso, ElviNixProviderIDs spid)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.SelectProviders32(manager, sso, spid, ElviNixProviderCaps.SPC_TRANSFORM);
            else
                return NativeMethods.SelectProviders64(manager, sso, spid, ElviNixProviderCaps.SPC_TRANSFORM);
            
        }

        /// <summary>
        /// Runs transforms through the manager. The isCancelled delegate is marshaled as an
        /// unmanaged function pointer, and the marshaler keeps it alive only for the length of this
        /// call. context is passed through unchanged next to it, and options is forwarded as a raw
        /// int.
        /// </summary>
        public static bool ExecuteTransforms(bool fResetSelections, IntPtr hwndParent, string deferredWipeFolder, int options, 
            TRANSFORM_USAGE_CONTEXT tuc, IsCancelled isCancelled, IntPtr context)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.ExecuteTransforms32(manager, fResetSelections, hwndParent, deferredWipeFolder, options, tuc, isCancelled, context);
            else
                return NativeMethods.ExecuteTransforms64(manager, fResetSelections, hwndParent, deferredWipeFolder, options, tuc, isCancelled, context);
        }

        /// <summary>
        /// transformFiles is marshaled as an array of UTF-16 string pointers in the default In
        /// direction, so changes the native side makes to the array entries are not copied back.
        /// Only length, passed by ref, can come back altered.
        /// </summary>
        public static bool ExecutePostTransforms(IntPtr hwndParent, String[] transformFiles, ref int length, 
            TRANSFORM_USAGE_CONTEXT tuc, IsCancelled isCancelled, IntPtr context)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.ExecutePostTransforms32(manager, hwndParent, transformFiles, ref length, tuc, isCancelled, context);
            else
                return NativeMethods.ExecutePostTransforms64(manager, hwndParent, transformFiles, ref length, tuc, isCancelled, context);
        }

        /// <summary>
        /// Same shape as ExecutePostTransforms, except that length is passed by value, so any count
        /// the native side computes is not returned.
        /// </summary>
        public static bool ExecuteFinalTransforms(IntPtr hwndParent, String[] transformFiles, int length,
            TRANSFORM_USAGE_CONTEXT tuc, IsCancelled isCancelled, IntPtr context)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.ExecuteFinalTransforms32(manager, hwndParent, transformFiles, length, tuc, isCancelled, context);
            else
                return NativeMethods.ExecuteFinalTransforms64(manager, hwndParent, transformFiles, length, tuc, isCancelled, context);
        }

        /// <summary>
        /// Returns the native success flag. The four counts are written by the native call through
        /// out parameters, not by this wrapper.
        /// </summary>
        public static bool GetSelectedTransformSummary(out int preConversions, out int postConversions, 
            out int stdConversions, out int finalConversions)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetSelectedTransformSummary32(manager, out preConversions, out postConversions, out stdConversions, out finalConversions);
            else
                return NativeMethods.GetSelectedTransformSummary64(manager, out preConversions, out postConversions, out stdConversions, out finalConversions);
        }

        /// <summary>
        /// Takes no manager handle, so unlike most methods here it does not depend on Init having
        /// been called. readCap is forwarded as a raw int.
        /// </summary>
        public static bool ProviderAccountLocked(String strTarget, int readCap)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.ProviderAccountLocked32(strTarget, readCap);
            else
                return NativeMethods.ProviderAccountLocked64(strTarget, readCap);
        }

        /// <summary>
        /// Passes null for the hinstApp string parameter, which the marshaler sends as a null
        /// pointer. The owner window handle goes last to match the native parameter order.
        /// </summary>
        public static bool ShowConversionOption(IntPtr owner, ElviNixProviderIDs spId, ElviNixProviderCaps spc)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.ShowProviderOptions32(manager, spId, spc, null, owner);
            else
                return NativeMethods.ShowProviderOptions64(manager, spId, spc, null, owner);
        }

        /// <summary>
        /// Calls the separate export ShowProviderOptionsWhenNoOptionsSet with the same arguments as
        /// ShowConversionOption, including the null hinstApp.
        /// </summary>
        public static bool ShowConversionOptionWithoutSet(IntPtr owner, ElviNixProviderIDs spId, ElviNixProviderCaps spc)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.ShowProviderOptionsWhenNoOptionsSet32(manager, spId, spc, null, owner);
            else
                return NativeMethods.ShowProviderOptionsWhenNoOptionsSet64(manager, spId, spc, null, owner);
        }



        /// <summary>
        /// Returns a native options-data handle for one provider, with the capability fixed to
        /// SPC_TRANSFORM. This handle is what CloneConversionData, DeleteTempConversionData,
        /// RegisterPrivateOptionsData, IsConversionSetEx and both ShowPrivateConversionConfig
        /// methods take as data.
        /// </summary>
        public static IntPtr CreateTempConversionData(ElviNixProviderIDs spid)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.CreatePrivateOptionsData32(manager, spid, ElviNixProviderCaps.SPC_TRANSFORM);
            else
                return NativeMethods.CreatePrivateOptionsData64(manager, spid, ElviNixProviderCaps.SPC_TRANSFORM);
            
        }

        /// <summary>
        /// Returns whatever handle the native copy call produces. The input handle is not released
        /// here and stays with the caller.
        /// </summary>
        public static IntPtr CloneConversionData(ElviNixProviderIDs spid, IntPtr data)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.CopyPrivateOptionsData32(manager, spid, ElviNixProviderCaps.SPC_TRANSFORM, data);
            else
                return NativeMethods.CopyPrivateOptionsData64(manager, spid, ElviNixProviderCaps.SPC_TRANSFORM, data);
        }

        /// <summary>
        /// Releases data through the manager. spid and the fixed SPC_TRANSFORM capability are
        /// passed along with the handle, just as in CreateTempConversionData.
        /// </summary>
        public static void DeleteTempConversionData(ElviNixProviderIDs spid, IntPtr data)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.DestroyPrivateOptionsData32(manager, spid, ElviNixProviderCaps.SPC_TRANSFORM, data);
            else
                NativeMethods.DestroyPrivateOptionsData64(manager, spid, ElviNixProviderCaps.SPC_TRANSFORM, data);
            
        }

        /// <summary>
        /// Looks up the provider instance for spid on every call, then opens its options dialog as
        /// a single page (WPT_ONLY_PAGE) on the given data. The method is void, so the dialog's
        /// bool result does not reach the caller.
        /// </summary>
        public static void ShowPrivateConversionConfig(ElviNixProviderIDs spid, IntPtr owner, IntPtr data)
        {
            IntPtr provider = GetProviderInstance(manager, spid, ElviNixProviderCaps.SPC_TRANSFORM);
            ShowOptionsDialogEx(manager, provider, owner, ElviNixProviderCaps.SPC_TRANSFORM, WzWizardPageTypes.WPT_ONLY_PAGE, data);
            
        }

        /// <summary>
        /// Goes through the provider instance and GetConfigurationEx rather than the manager-level
        /// dialog, and returns that call's bool result.
        /// </summary>
        public static bool ShowPrivateConversionConfigWhenUnset(ElviNixProviderIDs spid, IntPtr owner, IntPtr data)
        {
            IntPtr provider = GetProviderInstance(manager, spid, ElviNixProviderCaps.SPC_TRANSFORM);
            return GetConfigurationEx(provider, ElviNixProviderCaps.SPC_TRANSFORM, owner, data);
        }

        /// <summary>
        /// Asks the provider instance whether options are set on this data handle. The manager is
        /// used only to find the instance.
        /// </summary>
        public static bool IsConversionSetEx(ElviNixProviderIDs spid, IntPtr data)
        {
            IntPtr provider = GetProviderInstance(manager, spid, ElviNixProviderCaps.SPC_TRANSFORM);
            return IsProviderOptionsSetEx(provider, data);
        }

        /// <summary>
        /// Queries support for whatever capability spc holds, unlike the transform helpers above,
        /// which fix SPC_TRANSFORM.
        /// </summary>
        public static bool IsSupportProvider(ElviNixProviderIDs spId, ElviNixProviderCaps spc)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.IsProviderSupport32(manager, spId, spc);
            else
                return NativeMethods.IsProviderSupport64(manager, spId, spc);
        }

        /// <summary>
        /// The native export takes the parent window first and the manager second, and this wrapper
        /// orders its arguments to match.
        /// </summary>
        public static bool GetReadyForConvert(IntPtr parent, ElviNixProviderIDs spId, ElviNixProviderCaps spc)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetReadyForConvert32(parent, manager, spId, spc);
            else
                return NativeMethods.GetReadyForConvert64(parent, manager, spId, spc);
        }

        
        /// <summary>
        /// Works on a cloud provider handle supplied by the caller rather than on the manager. The
        /// argument order matches the native export.
        /// </summary>
        public static void SetXMLConfigurationEx(IntPtr cloudProvider, IntPtr parent, String authId, String accountInfo, IntPtr data)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.SetXMLConfigurationEx32(cloudProvider, parent, authId, accountInfo, data);
            else
                NativeMethods.SetXMLConfigurationEx64(cloudProvider, parent, authId, accountInfo, data);
        }

        /// <summary>
        /// The native export expects data before authId and accountInfo, so the wrapper reorders
        /// them. accountInfo is filled through its StringBuilder buffer. size, a ulong passed by
        /// ref, reaches the native side and may be changed by it.
        /// </summary>
        public static void GetXMLConfigurationEx(IntPtr cloudProvider, String authId, StringBuilder accountInfo, IntPtr data, ref ulong size)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.GetXMLConfigurationEx32(cloudProvider, data, authId, accountInfo, ref size);
            else
                NativeMethods.GetXMLConfigurationEx64(cloudProvider, data, authId, accountInfo, ref size);
        }

        /// <summary>
        /// Opens the provider's picker and returns one share link per picked item, appending each
        /// item's profile and file name to the two caller lists. Returns null when the download
        /// list can't be created or the picker call fails. Returns a list, possibly empty, when the
        /// picker succeeds.
        /// </summary>
        public static List<string> GetShareLink(IntPtr cloudProvider, List<WzProfile2> chosedProviderProfiles, List<string> filesName, IntPtr owner)
        {
            // prevSyncContext, which may be null, is saved so each of the three return statements
            // below can put it back.
            SynchronizationContext prevSyncContext = SynchronizationContext.Current;
            // Installs a Windows Forms synchronization context only on an STA thread that does not
            // already have one. Threads that already have one, or MTA threads, are left untouched
            // and skip every restore below.
            var requiresInit = !(SynchronizationContext.Current is WindowsFormsSynchronizationContext) &&
                                Thread.CurrentThread.GetApartmentState() == ApartmentState.STA;
            //if the SynchronizationContext.Current is not going to be an instance of WindowsFormsSynchronizationContext, 
            //then go ahead and explicitly set it
            if (requiresInit)
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

            List<string> shareLinks = new List<string>();
            // Zero means no list was created. Control then skips to the final restore and returns
            // null without calling the picker.
            IntPtr downloadList = CreateDownloadList(cloudProvider);
            if (downloadList != IntPtr.Zero)
            {
                // When the picker call fails, the provider's last error is read into a buffer and
                // shown only if the error code is nonzero. Then the list is deleted and the
                // context restored before null is returned.
                if (!GetSharedListFromOpenPicker(manager, cloudProvider, downloadList, owner))
                {                    
                    StringBuilder errorBuilder = new StringBuilder(2048);
                    int length = 2048;
                    // length tells the native call the buffer's capacity in characters. It is
                    // passed by ref so the native side can report a different length, and
                    // string.Empty is sent as the file name.
                    if (GetLastErrorCodeOfProvider(manager, downloadList, string.Empty, errorBuilder, ref length) != 0)
                    {
                        // The owner handle is wrapped so the message box is parented to that
                        // window. The title comes from Resource.APP_TITLE.
                        MessageBox.Show(new Win32Window(owner), errorBuilder.ToString(), Resource.APP_TITLE, System.Windows.Forms.MessageBoxButtons.OK);
                    }
                    DeleteDownloadList(cloudProvider, downloadList);                        
                    if (requiresInit)
                        SynchronizationContext.SetSynchronizationContext(prevSyncContext);
                    return null;
                }

                    
                    // Both builders are allocated once and overwritten by every GetSharedURI call.
                    // ToString copies the text out before the next iteration writes over it.
                    StringBuilder strShareLinks = new StringBuilder(MAX_URI_LEN);
                    StringBuilder strFileNames = new StringBuilder(MAX_FNAME_LEN);
                    WzProfile2 profile;
                    // The loop runs while GetSharedURI returns a nonzero provider id and stops at
                    // the first zero. Example: if indices 0, 1 and 2 return nonzero ids and index
                    // 3 returns zero, three links are collected and the loop ends.
                    for (int i = 0; GetSharedURI(downloadList, i, strFileNames, strShareLinks) != 0; ++i)
                    {
                        // The profile is read at the same index as the link, so both describe the
                        // same picked item.
                        GetProviderProfileFromItem(downloadList, i, out profile);

                        if (strShareLinks != null)
                        {
                            // The three Add calls always happen together, so the k-th entry added
                            // to shareLinks, chosedProviderProfiles and filesName refers to the
                            // same item. Entries already in the caller's lists shift their
                            // positions relative to the returned list.
                            shareLinks.Add(strShareLinks.ToString());
                            chosedProviderProfiles.Add(profile);
                            filesName.Add(strFileNames.ToString());
                        }
                    }
                // The list is deleted only after the loop has read every entry by index. Each read
                // passes the list handle, so deleting earlier would cut the loop off.
                DeleteDownloadList(cloudProvider, downloadList);
                if (requiresInit)
                    SynchronizationContext.SetSynchronizationContext(prevSyncContext);
                return shareLinks;
            }

            // Reached only when CreateDownloadList returned Zero.
            if (requiresInit)
                SynchronizationContext.SetSynchronizationContext(prevSyncContext);
            return null;
        }

        /// <summary>
        /// Requests the WIS_SMALL192 storage-capability bitmap from the provider as a GDI handle,
        /// copies it into a managed Bitmap, and deletes the handle.
        /// </summary>
        public static Image GetCloudImage(IntPtr provider)
        {
            IntPtr hbmp = GetBitmap(provider, ElviNixProviderCaps.SPC_STORAGE, EldaRexImageSizes.WIS_SMALL192);
            // FromHbitmap builds its own copy of the pixels, so the GDI handle is no longer needed
            // once this line returns.
            Bitmap bmp = System.Drawing.Bitmap.FromHbitmap(hbmp);
            // With no argument, MakeTransparent makes the bitmap's default transparent color
            // transparent.
            bmp.MakeTransparent();
            // Without this DeleteObject call, every GetCloudImage call would leave one GDI bitmap
            // object allocated in the process.
            NativeMethods.DeleteObject(hbmp);

            return bmp;
        }

        /// <summary>
        /// Set Upload pickup as default cloud.
        /// </summary>
        public static bool SetDefaultCloud(ref WzProfile2 profile)
        {
            // profile is passed by ref, so the native side reads it and any changes it makes are
            // written back into the caller's struct.
            return SetDefaultStorageProvider(manager, ref profile);
        }

        public static WzProfile2 GetDefaultCloud()
        {
            // Returns only the struct; whether the native call succeeded is not reported to the
            // caller.
            return GetDefaultStorageProvider(manager);
        }

        /// <summary>
        /// Reads the provider profile of one download-list item by index, the same index
        /// GetShareLink uses for GetSharedURI.
        /// </summary>
        private static bool GetProviderProfileFromItem(IntPtr downloadList, int index, out WzProfile2 profile)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetProviderProfileFromItem32(downloadList, index, out profile);
            else
                return NativeMethods.GetProviderProfileFromItem64(downloadList, index, out profile);
        }

        /// <summary>
        /// Creates the native manager object in the DLL that matches the process bitness. Init
        /// stores the result in the static field.
        /// </summary>
        private static IntPtr CreateWzExtensionsManager()
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.CreateWzExtensionsManager32();
            else
                return NativeMethods.CreateWzExtensionsManager64();
        }

        /// <summary>
        /// The parameter shadows the static field, so this helper deletes whichever handle it is
        /// given and leaves the field alone. Deinit clears the field itself.
        /// </summary>
        private static void DeleteWzExtensionsManager(IntPtr manager)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.DeleteWzExtensionsManager32(manager);
            else
                NativeMethods.DeleteWzExtensionsManager64(manager);
        }

        /// <summary>
        /// rootKey travels as a raw handle value and wxfKey as a UTF-16 string.
        /// </summary>
        private static UInt32 InitManager(IntPtr managerPtr, IntPtr rootKey, String wxfKey)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.Init32(managerPtr, rootKey, wxfKey);
            else
                return NativeMethods.Init64(managerPtr, rootKey, wxfKey);
        }

        /// <summary>
        /// Deinit calls this before the manager is deleted.
        /// </summary>
        private static void DeinitManager(IntPtr managerPtr)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.Deinit32(managerPtr);
            else
                NativeMethods.Deinit64(managerPtr);
        }
        
        /// <summary>
        /// Performs the same save, install and restore of the synchronization context as
        /// GetShareLink around a single native login call. The result is kept in bLogin so the
        /// context is restored before it is returned.
        /// </summary>
        public static bool Login(IntPtr cloudProvider, String authId, String nickname, IntPtr owner)
        {
            bool bLogin = false;
            SynchronizationContext prevSyncContext = SynchronizationContext.Current;
            var requiresInit = !(SynchronizationContext.Current is WindowsFormsSynchronizationContext) && Thread.CurrentThread.GetApartmentState() == ApartmentState.STA;

            //if the SynchronizationContext.Current is not going to be an instance of WindowsFormsSynchronizationContext, 
            //then go ahead and explicitly set it
            if (requiresInit)
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

            if (NativeMethods.Is32Bit())
                bLogin = NativeMethods.Login32(manager, cloudProvider, authId, nickname, owner);
            else
                bLogin = NativeMethods.Login64(manager, cloudProvider, authId, nickname, owner);
            // Only Login and GetShareLink swap the synchronization context. Logout, EditNickname
            // and IsAuthorized call straight through.
            if (requiresInit)
                SynchronizationContext.SetSynchronizationContext(prevSyncContext);
            return bLogin;
        }

        /// <summary>
        /// Forwards the manager, provider handle, authId and owner window unchanged and returns the
        /// native flag.
        /// </summary>
        public static bool Logout(IntPtr cloudProvider, String authId, IntPtr owner)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.Logout32(manager, cloudProvider, authId, owner);
            else
                return NativeMethods.Logout64(manager, cloudProvider, authId, owner);
        }

        /// <summary>
        /// Same argument pattern as Logout, but bound to its own export.
        /// </summary>
        public static bool EditNickname(IntPtr cloudProvider, String authId, IntPtr owner)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.EditNickname32(manager, cloudProvider, authId, owner);
            else
                return NativeMethods.EditNickname64(manager, cloudProvider, authId, owner);
        }

        /// <summary>
        /// Passes profileName in the position where the login methods pass authId.
        /// </summary>
        public static bool IsAuthorized(IntPtr cloudProvider, String profileName, IntPtr owner)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.IsAuthorized32(manager, cloudProvider, profileName, owner);
            else
                return NativeMethods.IsAuthorized64(manager, cloudProvider, profileName, owner);
        }

        /// <summary>
        /// Takes only the manager and returns nothing, so its whole effect is on the native side.
        /// </summary>
        public static void EnumProvidersReset()
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.EnumProvidersReset32(manager);
            else
                NativeMethods.EnumProvidersReset64(manager);
        }

        /// <summary>
        /// Returns a provider handle as an IntPtr. GetName, GetShortDescription,
        /// GetCloudProviderSpid, GetUserProfiles and GetCloudImage take such a handle.
        /// </summary>
        public static IntPtr EnumStorageProviders()
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.EnumStorageProviders32(manager);
            else
                return NativeMethods.EnumStorageProviders64(manager);
        }

        public static String GetName(IntPtr provider)
        {
            IntPtr ptr;
            if (NativeMethods.Is32Bit())
                ptr = NativeMethods.GetName32(provider);
            else
                ptr = NativeMethods.GetName64(provider);

            // Same pointer-to-string copy as GetProviderTarget: the native string is copied, not
            // freed, and a Zero pointer gives null.
            return Marshal.PtrToStringUni(ptr);
            
        }

        public static String GetShortDescription(IntPtr provider, ElviNixProviderCaps spc)
        {
            // len starts as the builder's capacity and is passed by ref, so the native side learns
            // the buffer size and can write a length back.
            int len = 256;
            StringBuilder strDescription = new StringBuilder(len);
            
            if (NativeMethods.Is32Bit())
                NativeMethods.GetShortDescription32(provider, spc, strDescription, ref len);
            else
                NativeMethods.GetShortDescription64(provider, spc, strDescription, ref len);

            // The int result and the updated len are not used. The builder's current text is
            // returned, which is an empty string if nothing was written.
            return strDescription.ToString();
        }

        /// <summary>
        /// Returns the provider's id enum directly from the export.
        /// </summary>
        public static ElviNixProviderIDs GetCloudProviderSpid(IntPtr provider)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetID32(provider);
            else
                return NativeMethods.GetID64(provider);
        }

        /// <summary>
        /// The caller allocates profiles and passes its capacity as proCount. The array is
        /// marshaled In and Out, so structs the native side fills are copied back into the caller's
        /// array, and count is set by the native call.
        /// </summary>
        public static bool GetUserProfiles(IntPtr provider, WzProfile2[] profiles, int proCount, out int count)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetUserProfiles32(provider, profiles, proCount, out count);
            else
                return NativeMethods.GetUserProfiles64(provider, profiles, proCount, out count);
        }

        /// <summary>
        /// Get the size of disk space from current cloud
        /// </summary>
        /// <param name="freeSpace">free disk size (unit bytes)</param>
        /// <param name="totalSpace">total disk size (unit bytes)</param>
        /// <returns>if succeeded, returns true, otherwise return false.</returns>
        public static bool GetCloudDiskSpace(IntPtr cloudProvider, string authId, out ulong freeSpace, out ulong totalSpace)
        {
            // Does not use the manager. Both out values are written by the native call for the
            // given provider handle and authId.
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetCloudDiskSpace32(cloudProvider, authId, out freeSpace, out totalSpace);
            else
                return NativeMethods.GetCloudDiskSpace64(cloudProvider, authId, out freeSpace, out totalSpace);
        }

        /// <summary>
        /// Worker behind SetDefaultCloud, taking the manager handle explicitly.
        /// </summary>
        private static bool SetDefaultStorageProvider(IntPtr managerPtr, ref WzProfile2 profile)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.SetDefaultStorageProvider32(managerPtr, ref profile);
            else
                return NativeMethods.SetDefaultStorageProvider64(managerPtr, ref profile);
        }

        private static WzProfile2 GetDefaultStorageProvider(IntPtr managerPtr)
        {
            WzProfile2 profile = new WzProfile2();
            // The local starts with Id set to SPID_UNKNOWN before the out call. The native bool is
            // not examined and the struct is returned as the call leaves it.
            profile.Id = ElviNixProviderIDs.SPID_UNKNOWN;
            if (NativeMethods.Is32Bit())
                NativeMethods.GetDefaultStorageProvider32(managerPtr, out profile);
            else
                NativeMethods.GetDefaultStorageProvider64(managerPtr, out profile);

            return profile;
        }

        /// <summary>
        /// Returns Zero or a list handle. GetShareLink treats Zero as failure, and it releases any
        /// other value through DeleteDownloadList on each path.
        /// </summary>
        private static IntPtr CreateDownloadList(IntPtr provider)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.CreateDownloadList32(provider);
            else
                return NativeMethods.CreateDownloadList64(provider);
        }

        /// <summary>
        /// Fills downloadList from the native picker. GetShareLink reads the provider's last error
        /// when this returns false.
        /// </summary>
        private static bool GetSharedListFromOpenPicker(IntPtr managerPtr, IntPtr provider, IntPtr downloadList, IntPtr owner)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetSharedListFromOpenPicker32(managerPtr, provider, downloadList, owner);
            else
                return NativeMethods.GetSharedListFromOpenPicker64(managerPtr, provider, downloadList, owner);
        }

        /// <summary>
        /// Writes the item's file name and share link into the two builders, whose capacities set
        /// the native buffer sizes, and returns the item's provider id. GetShareLink stops at a
        /// zero id.
        /// </summary>
        private static ElviNixProviderIDs GetSharedURI(IntPtr downloadList, int idx, StringBuilder fileName, StringBuilder shareLinks)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetSharedURI32(downloadList, idx, fileName, shareLinks);
            else
                return NativeMethods.GetSharedURI64(downloadList, idx, fileName, shareLinks);
        }

        /// <summary>
        /// Takes the provider handle along with the list. GetShareLink passes the same
        /// cloudProvider it gave CreateDownloadList.
        /// </summary>
        private static void DeleteDownloadList(IntPtr provider, IntPtr downloadList)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.DeleteDownloadList32(provider, downloadList);
            else
                NativeMethods.DeleteDownloadList64(provider, downloadList);
        }

        /// <summary>
        /// Forwards the capability and the data handle to a provider instance, not to the manager.
        /// </summary>
        private static bool GetConfigurationEx(IntPtr provider, ElviNixProviderCaps spc, IntPtr owner, IntPtr data)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetConfigurationEx32(provider, spc, owner, data);
            else
                return NativeMethods.GetConfigurationEx64(provider, spc, owner, data);
        }

        /// <summary>
        /// Looked up on every call by id and capability. The wrappers above do not cache the
        /// returned instance.
        /// </summary>
        private static IntPtr GetProviderInstance(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetProviderInstance32(managerPtr, spid, spc);
            else
                return NativeMethods.GetProviderInstance64(managerPtr, spid, spc);
        }

        /// <summary>
        /// Needs both the manager and a provider instance, plus the page type that decides how the
        /// dialog is presented.
        /// </summary>
        private static bool ShowOptionsDialogEx(IntPtr managerPtr, IntPtr provider, IntPtr owner, 
            ElviNixProviderCaps spc, WzWizardPageTypes wpt, IntPtr hData)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.ShowOptionsDialogEx32(managerPtr, provider, owner, spc, wpt, hData);
            else
                return NativeMethods.ShowOptionsDialogEx64(managerPtr, provider, owner, spc, wpt, hData);
        }

        /// <summary>
        /// Returns a GDI bitmap handle that the caller is left to delete. GetCloudImage does this
        /// with DeleteObject after copying it.
        /// </summary>
        private static IntPtr GetBitmap(IntPtr baseProvider, ElviNixProviderCaps spc, EldaRexImageSizes wis)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetBitmap32(baseProvider, spc, wis);
            else
                return NativeMethods.GetBitmap64(baseProvider, spc, wis);
        }

        /// <summary>
        /// Checks the given data handle against the provider instance.
        /// </summary>
        private static bool IsProviderOptionsSetEx(IntPtr provider, IntPtr data)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.IsProviderOptionsSetEx32(provider, data);
            else
                return NativeMethods.IsProviderOptionsSetEx64(provider, data);
        }


        /// <summary>
        /// Registers data under pid with the capability fixed to SPC_TRANSFORM.
        /// UnRegisterPrivateOptionsData takes no data, so it addresses the registration by pid and
        /// capability alone.
        /// </summary>
        public static bool RegisterPrivateOptionsData(ElviNixProviderIDs pid, IntPtr data)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.RegisterPrivateOptionsData32(manager, pid, ElviNixProviderCaps.SPC_TRANSFORM, data);
            else
                return NativeMethods.RegisterPrivateOptionsData64(manager, pid, ElviNixProviderCaps.SPC_TRANSFORM, data);
        }

        public static bool UnRegisterPrivateOptionsData(ElviNixProviderIDs pid)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.UnregisterPrivateOptionsData32(manager, pid, ElviNixProviderCaps.SPC_TRANSFORM);
            else
                return NativeMethods.UnregisterPrivateOptionsData64(manager, pid, ElviNixProviderCaps.SPC_TRANSFORM);
        }

        /// <summary>
        /// Returns the native ulong unchanged; no manager handle is involved.
        /// </summary>
        public static ulong GetMaxUploadFileSize(IntPtr cloudProvider, String authId)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetMaxUploadFileSizeEx32(cloudProvider, authId);
            else
                return NativeMethods.GetMaxUploadFileSizeEx64(cloudProvider, authId);
        }

        /// <summary>
        /// Fills lastError for the given file and passes errorLength by ref. Unlike
        /// GetLastErrorCodeOfProvider, it returns no code.
        /// </summary>
        private static void GetLastErrorOfProvider(IntPtr provider, String file, StringBuilder lastError, ref int errorLength)
        {
            if (NativeMethods.Is32Bit())
                NativeMethods.GetLastErrorOfProvider32(provider, file, lastError, ref errorLength);
            else
                NativeMethods.GetLastErrorOfProvider64(provider, file, lastError, ref errorLength);
        }

        /// <summary>
        /// GetShareLink treats a nonzero code as meaning there is error text in lastError to show.
        /// </summary>
        private static int GetLastErrorCodeOfProvider(IntPtr managerPtr, IntPtr downloadList, String file, StringBuilder lastError, ref int errorLength)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetLastErrorCodeOfProvider32(managerPtr, downloadList, file, lastError, ref errorLength);
            else
                return NativeMethods.GetLastErrorCodeOfProvider64(managerPtr, downloadList, file, lastError, ref errorLength);
        }

        /// <summary>
        /// The capability struct is returned by value from the export.
        /// </summary>
        public static WzCloudProviderCapsEx GetCapabilitiesEx(IntPtr provider)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.GetCapabilitiesEx32(provider);
            else
                return NativeMethods.GetCapabilitiesEx64(provider);
        }

        public static bool SaveAsZipDialogWithCloudPicker(IntPtr hwnd, ref WzPickerExtensionSavedFile savedFile,
                    ref WzPickerExtensionOptions options, IntPtr hicon, ref WzCloudItem4 item, string title, string filter, bool selectFolder)
        {
            // This local named manager shadows the static field but holds the same value, since
            // GetWzExtensionManager returns that field.
            IntPtr manager = GetWzExtensionManager();
            // selectFolder has no MarshalAs attribute, so it crosses as a four-byte Win32 BOOL.
            // The three ref structs are passed by address, so native changes reach the caller.
            if (NativeMethods.Is32Bit()) 
                return NativeMethods.SaveAsZipDialogWithCloudPicker32(manager, hwnd, ref savedFile, ref options, hicon, ref item, title, filter, selectFolder);          
            else
                return NativeMethods.SaveAsZipDialogWithCloudPicker64(manager, hwnd, ref savedFile, ref options, hicon, ref item, title, filter, selectFolder);
        }

        public static bool UploadFile(IntPtr hwnd, bool silent, string srcFile, ref WzCloudItem4 item)
        {
            // Same local shadowing of the field as in SaveAsZipDialogWithCloudPicker. item is
            // passed by ref, so whatever the native side writes into it is visible to the caller,
            // who can then pass it to AddFileToDeletionSchedule.
            IntPtr manager = GetWzExtensionManager();
            if (NativeMethods.Is32Bit())
                return NativeMethods.UploadFile32(manager, hwnd, silent, srcFile, ref item);
            else
                return NativeMethods.UploadFile64(manager, hwnd, silent, srcFile, ref item);
        }

        /// <summary>
        /// Needs neither the manager nor a provider handle. expireDays is forwarded as a raw int.
        /// </summary>
        public static bool AddFileToDeletionSchedule(ref WzCloudItem4 item, int expireDays)
        {
            if (NativeMethods.Is32Bit())
                return NativeMethods.AddFileToDeletionSchedule32(ref item, expireDays);
            else
                return NativeMethods.AddFileToDeletionSchedule64(ref item, expireDays);
        }

        /// <summary>
        /// Marshaled as an unmanaged function pointer with the platform's default calling
        /// convention. Its bool result crosses as a four-byte BOOL by default, not the one-byte
        /// form the imports below declare for their own returns.
        /// </summary>
        public delegate bool IsCancelled(IntPtr context);

        
        
        /// <summary>
        /// Holds two parallel sets of imports. Each 32-bit import has a 64-bit twin bound to the
        /// same entry point in the other DLL, and the wrappers choose between them with Is32Bit.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Only a file name is given, so the standard Windows DLL search order decides which
            /// file is loaded.
            /// </summary>
            private const string WZWXFLIB32 = "WXFManager32.dll";
            private const string WZWXFLIB64 = "WXFManager64.dll";
            /// <summary>
            /// The Windows GDI library. DeleteObject is declared once and serves both bitnesses,
            /// because the loader maps the system copy that matches the process.
            /// </summary>
            private const string Gdi = "gdi32";

            // -----------------------------------------------------------------------
            // Dll 32Bit Functions
            // -----------------------------------------------------------------------
            // Create/Delete
            [DllImport(WZWXFLIB32, EntryPoint = "CreateWzExtensionsManager")]
            internal static extern IntPtr CreateWzExtensionsManager32();
            /// <summary>
            /// Deletion is a separate export from Deinit. The wrapper calls Deinit first and then
            /// this.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "DeleteWzExtensionsManager")]
            internal static extern void DeleteWzExtensionsManager32(IntPtr managerPtr);

            // Init/Deinit
            [DllImport(WZWXFLIB32, EntryPoint = "Init", CharSet = CharSet.Unicode)]
            internal static extern UInt32 Init32(IntPtr managerPtr, IntPtr rootKey, String wxfKey);
            /// <summary>
            /// Takes only the manager handle and returns nothing.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "Deinit")]
            internal static extern void Deinit32(IntPtr managerPtr);

            // System
            [DllImport(WZWXFLIB32, EntryPoint = "Login2", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool Login32(IntPtr WXFManager, IntPtr cloudProvider, String authId, String nickname, IntPtr owner);
            /// <summary>
            /// MarshalAs(UnmanagedType.I1) reads the return as a one-byte bool. Without it, the
            /// marshaler would read a four-byte Win32 BOOL.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "Logout2", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool Logout32(IntPtr WXFManager, IntPtr cloudProvider, String authId, IntPtr owner);
            [DllImport(WZWXFLIB32, EntryPoint = "EditNickname", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool EditNickname32(IntPtr WXFManager, IntPtr cloudProvider, String authId, IntPtr owner);
            /// <summary>
            /// The EntryPoint string alone chooses the export, so the C# name can differ from it,
            /// as here, where the export name ends in 2.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "IsAuthorized2", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool IsAuthorized32(IntPtr WXFManager, IntPtr cloudProvider, String profileName, IntPtr owner);
            [DllImport(WZWXFLIB32, EntryPoint = "EnumProvidersReset")]
            internal static extern void EnumProvidersReset32(IntPtr WXFManager);
            [DllImport(WZWXFLIB32, EntryPoint = "EnumStorageProviders")]
            internal static extern IntPtr EnumStorageProviders32(IntPtr WXFManager);
            [DllImport(WZWXFLIB32, EntryPoint = "SetDefaultStorageProvider", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool SetDefaultStorageProvider32(IntPtr managerPtr, ref WzProfile2 profile);
            [DllImport(WZWXFLIB32, EntryPoint = "GetDefaultStorageProvider")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetDefaultStorageProvider32(IntPtr managerPtr, out WzProfile2 profile);
            [DllImport(WZWXFLIB32, EntryPoint = "GetName")]
            internal static extern IntPtr GetName32(IntPtr provider);
            [DllImport(WZWXFLIB32, EntryPoint = "GetShortDescription", CharSet = CharSet.Unicode)]
            internal static extern int GetShortDescription32(IntPtr provider, ElviNixProviderCaps spc, StringBuilder shortDesc, ref int shortDescLength);
            /// <summary>
            /// CharSet has no effect on this import because it takes and returns no strings.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "GetID", CharSet = CharSet.Unicode)]
            internal static extern ElviNixProviderIDs GetID32(IntPtr provider);
            [DllImport(WZWXFLIB32, EntryPoint = "GetUserProfiles")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetUserProfiles32(IntPtr provider, 
                [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] WzProfile2[] profiles, int proCount, out int count);

            // Transform relative
            [DllImport(WZWXFLIB32, EntryPoint = "CreateDownloadList")]
            internal static extern IntPtr CreateDownloadList32(IntPtr cloudSvcPtr);
            /// <summary>
            /// Returns a one-byte bool. GetShareLink branches on it to decide between reading share
            /// links and reporting the last error.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "GetSharedListFromOpenPicker")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetSharedListFromOpenPicker32(IntPtr managerPtr, IntPtr cloudSvcPtr, IntPtr downloadList, IntPtr owner);
            /// <summary>
            /// Each StringBuilder goes out as a writable UTF-16 buffer sized by the builder's
            /// capacity, and its text is copied back after the call.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "GetSharedURI", CharSet = CharSet.Unicode)]
            internal static extern ElviNixProviderIDs GetSharedURI32(IntPtr downloadList, int idx, StringBuilder fileName, StringBuilder shareLinks);
            /// <summary>
            /// Takes the provider handle first and the list second, the reverse of most list calls.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "DeleteDownloadList")]
            internal static extern void DeleteDownloadList32(IntPtr cloudSvcPtr, IntPtr downloadListPtr);
            /// <summary>
            /// The profile struct is an out parameter, written entirely by the native side.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "GetProviderProfileFromItem")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetProviderProfileFromItem32(IntPtr downloadListPtr, int idx, out WzProfile2 profile);

            // Options
            [DllImport(WZWXFLIB32, EntryPoint = "ShowProviderOptions", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool ShowProviderOptions32(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc, String hinstApp, IntPtr owner);
            [DllImport(WZWXFLIB32, EntryPoint = "ShowProviderOptionsWhenNoOptionsSet", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool ShowProviderOptionsWhenNoOptionsSet32(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc, String hinstApp, IntPtr owner);

            /// <summary>
            /// Returns a one-byte bool for any capability value passed in.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "IsProviderSupport")]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool IsProviderSupport32(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc);

            /// <summary>
            /// The parent window is the first parameter here, ahead of the manager.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "GetReadyForConvert")]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetReadyForConvert32(IntPtr hwndParent, IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc);

            /// <summary>
            /// The entry point carries a 2 suffix that the C# name omits.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "GetCloudDiskSpace2", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetCloudDiskSpace32(IntPtr cloudProvider, string authId, out ulong freeSpace, out ulong totalSpace);

            // Private Options
            [DllImport(WZWXFLIB32, EntryPoint = "CreatePrivateOptionsData")]
            internal static extern IntPtr CreatePrivateOptionsData32(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc);
            /// <summary>
            /// Returns a new IntPtr from the native side. The data argument is only read as a
            /// handle value.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "CopyPrivateOptionsData")]
            internal static extern IntPtr CopyPrivateOptionsData32(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc, IntPtr data);
            [DllImport(WZWXFLIB32, EntryPoint = "IsProviderOptionsSetEx")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool IsProviderOptionsSetEx32(IntPtr provider, IntPtr data);
            [DllImport(WZWXFLIB32, EntryPoint = "RegisterPrivateOptionsData")]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool RegisterPrivateOptionsData32(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc, IntPtr data);
            [DllImport(WZWXFLIB32, EntryPoint = "UnregisterPrivateOptionsData")]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool UnregisterPrivateOptionsData32(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc);
            /// <summary>
            /// Has no return value, so failures in releasing data are not visible to the wrapper.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "DestroyPrivateOptionsData")]
            internal static extern void DestroyPrivateOptionsData32(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc, IntPtr data);

            // Configuration
            [DllImport(WZWXFLIB32, EntryPoint = "GetConfigurationEx")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetConfigurationEx32(IntPtr provider, ElviNixProviderCaps spc, IntPtr owner, IntPtr data);
            
            // Dialog
            [DllImport(WZWXFLIB32, EntryPoint = "GetProviderInstance")]
            internal static extern IntPtr GetProviderInstance32(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc);
            /// <summary>
            /// hData is an options-data handle such as the one CreateTempConversionData returns.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "ShowOptionsDialogEx")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool ShowOptionsDialogEx32(IntPtr managerPtr, IntPtr provider, IntPtr owner, 
                ElviNixProviderCaps spc, WzWizardPageTypes wpt, IntPtr hData);

            // General
            [DllImport(WZWXFLIB32, EntryPoint = "GetBitmap")]
            internal static extern IntPtr GetBitmap32(IntPtr baseProvider, ElviNixProviderCaps spc, EldaRexImageSizes wis);
            /// <summary>
            /// The target string crosses as UTF-16 because of CharSet.Unicode.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "SetProviderTarget", CharSet = CharSet.Unicode)]
            internal static extern void SetProviderTarget32(IntPtr managerPtr, String strTarget);
            [DllImport(WZWXFLIB32, EntryPoint = "GetProviderTarget")]
            internal static extern IntPtr GetProviderTarget32(IntPtr managerPtr);
            /// <summary>
            /// arr receives the address of the pinned pointer array built in GetTargetFile. size is
            /// an out int written by the export.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "GetTargetFile")]
            internal static extern void GetTargetFile32(IntPtr managerPtr, IntPtr arr, out int size, int maxPathLength);

            // Conversion methods
            [DllImport(WZWXFLIB32, EntryPoint = "SelectProviders")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool SelectProviders32(IntPtr managerPtr, WzSetSelectedOptions sso, ElviNixProviderIDs spid, ElviNixProviderCaps spc);
            /// <summary>
            /// fResetSelections has no MarshalAs, so it crosses as a four-byte BOOL, and the
            /// IsCancelled delegate becomes a function pointer.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "ExecuteTransforms", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool ExecuteTransforms32(IntPtr managerPtr, bool fResetSelections, IntPtr hwndParent, string deferredWipeFolder, int options,
                TRANSFORM_USAGE_CONTEXT tuc, IsCancelled isCancelled, IntPtr context);
            /// <summary>
            /// With CharSet.Unicode, the String[] becomes an array of pointers to UTF-16 strings
            /// that lasts for the duration of the call.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "ExecutePostTransforms", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool ExecutePostTransforms32(IntPtr managerPtr, IntPtr hwndParent, String[] targetFiles, ref int length,
                TRANSFORM_USAGE_CONTEXT tuc, IsCancelled isCancelled, IntPtr context);
            [DllImport(WZWXFLIB32, EntryPoint = "ExecuteFinalTransforms", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool ExecuteFinalTransforms32(IntPtr managerPtr, IntPtr hwndParent, String[] targetFiles, int length,
                TRANSFORM_USAGE_CONTEXT tuc, IsCancelled isCancelled, IntPtr context);
            /// <summary>
            /// Four out ints are written by the export; the one-byte bool return reports success.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "GetSelectedTransformSummary", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetSelectedTransformSummary32(IntPtr managerPtr, out int preConversions, out int postConversions,
                out int stdConversions, out int finalConversions);
            /// <summary>
            /// Takes no manager handle.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "ProviderAccountLocked", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool ProviderAccountLocked32(String strTarget, int readCap);
           
            /// <summary>
            /// Returns a 64-bit unsigned value directly, with the export name carrying a 2 suffix.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "GetMaxUploadFileSizeEx2", CharSet = CharSet.Unicode)]
            internal static extern ulong GetMaxUploadFileSizeEx32(IntPtr cloudProvider, String authId);

            [DllImport(WZWXFLIB32, EntryPoint = "GetLastErrorOfProvider", CharSet = CharSet.Unicode)]
            internal static extern void GetLastErrorOfProvider32(IntPtr provider, String file, StringBuilder lastError, ref int errorLength);
            /// <summary>
            /// Returns an int code and also fills lastError. errorLength goes in as the buffer size
            /// and comes back by ref.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "GetLastErrorCodeOfProvider", CharSet = CharSet.Unicode)]
            internal static extern int GetLastErrorCodeOfProvider32(IntPtr managerPtr, IntPtr downloadList, String file, StringBuilder lastError, ref int errorLength);

            /// <summary>
            /// The accountInfo string goes in as UTF-16 and nothing is returned.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "SetXMLConfigurationEx2", CharSet = CharSet.Unicode)]
            internal static extern void SetXMLConfigurationEx32(IntPtr provider, IntPtr hwndParent, String authId, String accountInfo, IntPtr hData);

            /// <summary>
            /// Parameter order here is provider, data, authId, accountInfo, which the
            /// GetXMLConfigurationEx wrapper reorders from its own signature.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "GetXMLConfigurationEx2", CharSet = CharSet.Unicode)]
            internal static extern void GetXMLConfigurationEx32(IntPtr provider, IntPtr hData, String authId, StringBuilder accountInfo, ref ulong length);

            /// <summary>
            /// The struct is returned by value, so its managed layout has to match the native one
            /// field for field.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "GetCapabilitiesEx")]
            internal static extern WzCloudProviderCapsEx GetCapabilitiesEx32(IntPtr provider);

            /// <summary>
            /// selectFolder crosses as a four-byte BOOL, and the title and filter strings go as
            /// UTF-16.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "SaveAsZipDialogWithCloudPicker", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool SaveAsZipDialogWithCloudPicker32(IntPtr managerPtr, IntPtr hwndParent,
                ref WzPickerExtensionSavedFile file, ref WzPickerExtensionOptions options, IntPtr hicon, ref WzCloudItem4 item,
                string title, string filter, bool selectFolder);

            /// <summary>
            /// silent crosses as a four-byte BOOL, and srcFile as a UTF-16 string.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "UploadFile", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool UploadFile32(IntPtr managerPtr, IntPtr hwndParent, bool silent, string srcFile, ref WzCloudItem4 item);

            /// <summary>
            /// Takes the cloud item by ref and an int day count, with no manager.
            /// </summary>
            [DllImport(WZWXFLIB32, EntryPoint = "AddFileToDeletionSchedule", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool AddFileToDeletionSchedule32(ref WzCloudItem4 item, int expireDays);

            // -----------------------------------------------------------------------
            // Dll 64Bit Functions
            // -----------------------------------------------------------------------
            // Create/Delete
            [DllImport(WZWXFLIB64, EntryPoint = "CreateWzExtensionsManager")]
            internal static extern IntPtr CreateWzExtensionsManager64();
            /// <summary>
            /// The 64-bit set mirrors the 32-bit one entry for entry. A new export needs a
            /// declaration in both sets and an Is32Bit branch in its wrapper. An export missing
            /// from one DLL fails with EntryPointNotFoundException only when called on that
            /// bitness.
            /// </summary>
            [DllImport(WZWXFLIB64, EntryPoint = "DeleteWzExtensionsManager")]
            internal static extern void DeleteWzExtensionsManager64(IntPtr managerPtr);

            // Init/Deinit
            [DllImport(WZWXFLIB64, EntryPoint = "Init", CharSet = CharSet.Unicode)]
            internal static extern UInt32 Init64(IntPtr managerPtr, IntPtr rootKey, String wxfKey);
            /// <summary>
            /// Twin of Deinit32, used by DeinitManager in 64-bit processes.
            /// </summary>
            [DllImport(WZWXFLIB64, EntryPoint = "Deinit")]
            internal static extern void Deinit64(IntPtr managerPtr);

            // System
            [DllImport(WZWXFLIB64, EntryPoint = "Login2", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool Login64(IntPtr WXFManager, IntPtr cloudProvider, String authId, String nickname, IntPtr owner);
            /// <summary>
            /// Like its 32-bit twin, this reads its return as a one-byte bool through
            /// MarshalAs(UnmanagedType.I1).
            /// </summary>
            [DllImport(WZWXFLIB64, EntryPoint = "Logout2", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool Logout64(IntPtr WXFManager, IntPtr cloudProvider, String authId, IntPtr owner);
            [DllImport(WZWXFLIB64, EntryPoint = "EditNickname", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool EditNickname64(IntPtr WXFManager, IntPtr cloudProvider, String authId, IntPtr owner);
            [DllImport(WZWXFLIB64, EntryPoint = "IsAuthorized2", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool IsAuthorized64(IntPtr WXFManager, IntPtr cloudProvider, String profileName, IntPtr owner);
            [DllImport(WZWXFLIB64, EntryPoint = "EnumProvidersReset")]
            internal static extern void EnumProvidersReset64(IntPtr WXFManager);
            [DllImport(WZWXFLIB64, EntryPoint = "EnumStorageProviders")]
            internal static extern IntPtr EnumStorageProviders64(IntPtr WXFManager);
            [DllImport(WZWXFLIB64, EntryPoint = "SetDefaultStorageProvider", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool SetDefaultStorageProvider64(IntPtr managerPtr, ref WzProfile2 profile);
            [DllImport(WZWXFLIB64, EntryPoint = "GetDefaultStorageProvider")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetDefaultStorageProvider64(IntPtr managerPtr, out WzProfile2 profile);
            /// <summary>
            /// Returns a pointer to native string memory that the wrappers copy and never free.
            /// </summary>
            [DllImport(WZWXFLIB64, EntryPoint = "GetName")]
            internal static extern IntPtr GetName64(IntPtr provider);
            [DllImport(WZWXFLIB64, EntryPoint = "GetShortDescription", CharSet = CharSet.Unicode)]
            internal static extern int GetShortDescription64(IntPtr provider, ElviNixProviderCaps spc, StringBuilder shortDesc, ref int shortDescLength);
            [DllImport(WZWXFLIB64, EntryPoint = "GetID", CharSet = CharSet.Unicode)]
            internal static extern ElviNixProviderIDs GetID64(IntPtr provider);
            [DllImport(WZWXFLIB64, EntryPoint = "GetUserProfiles")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetUserProfiles64(IntPtr provider, 
                [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] WzProfile2[] profiles, int proCount, out int count);

            // Transform relative
            [DllImport(WZWXFLIB64, EntryPoint = "CreateDownloadList")]
            internal static extern IntPtr CreateDownloadList64(IntPtr cloudSvcPtr);
            [DllImport(WZWXFLIB64, EntryPoint = "GetSharedListFromOpenPicker")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetSharedListFromOpenPicker64(IntPtr managerPtr, IntPtr cloudSvcPtr, IntPtr downloadList, IntPtr owner);
            /// <summary>
            /// Uses the same StringBuilder buffer marshaling as GetSharedURI32.
            /// </summary>
            [DllImport(WZWXFLIB64, EntryPoint = "GetSharedURI", CharSet = CharSet.Unicode)]
            internal static extern ElviNixProviderIDs GetSharedURI64(IntPtr downloadList, int idx, StringBuilder fileName, StringBuilder shareLinks);
            [DllImport(WZWXFLIB64, EntryPoint = "DeleteDownloadList")]
            internal static extern void DeleteDownloadList64(IntPtr cloudSvcPtr, IntPtr downloadListPtr);
            [DllImport(WZWXFLIB64, EntryPoint = "GetProviderProfileFromItem")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetProviderProfileFromItem64(IntPtr downloadListPtr, int idx, out WzProfile2 profile);

            // Options
            [DllImport(WZWXFLIB64, EntryPoint = "ShowProviderOptions", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool ShowProviderOptions64(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc, String hinstApp, IntPtr owner);
            [DllImport(WZWXFLIB64, EntryPoint = "ShowProviderOptionsWhenNoOptionsSet", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool ShowProviderOptionsWhenNoOptionsSet64(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc, String hinstApp, IntPtr owner);

            [DllImport(WZWXFLIB64, EntryPoint = "IsProviderSupport")]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool IsProviderSupport64(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc);

            [DllImport(WZWXFLIB64, EntryPoint = "GetReadyForConvert")]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetReadyForConvert64(IntPtr hwndParent, IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc);

            [DllImport(WZWXFLIB64, EntryPoint = "GetCloudDiskSpace2", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetCloudDiskSpace64(IntPtr cloudProvider, string authId, out ulong freeSpace, out ulong totalSpace);

            // Private Options
            [DllImport(WZWXFLIB64, EntryPoint = "CreatePrivateOptionsData")]
            internal static extern IntPtr CreatePrivateOptionsData64(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc);
            [DllImport(WZWXFLIB64, EntryPoint = "CopyPrivateOptionsData")]
            internal static extern IntPtr CopyPrivateOptionsData64(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc, IntPtr data);
            [DllImport(WZWXFLIB64, EntryPoint = "IsProviderOptionsSetEx")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool IsProviderOptionsSetEx64(IntPtr provider, IntPtr data);
            [DllImport(WZWXFLIB64, EntryPoint = "RegisterPrivateOptionsData")]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool RegisterPrivateOptionsData64(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc, IntPtr data);
            [DllImport(WZWXFLIB64, EntryPoint = "UnregisterPrivateOptionsData")]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool UnregisterPrivateOptionsData64(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc);
            [DllImport(WZWXFLIB64, EntryPoint = "DestroyPrivateOptionsData")]
            internal static extern void DestroyPrivateOptionsData64(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc, IntPtr data);

            // Configuration
            [DllImport(WZWXFLIB64, EntryPoint = "GetConfigurationEx")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetConfigurationEx64(IntPtr provider, ElviNixProviderCaps spc, IntPtr owner, IntPtr data);
            
            // Dialog
            [DllImport(WZWXFLIB64, EntryPoint = "GetProviderInstance")]
            internal static extern IntPtr GetProviderInstance64(IntPtr managerPtr, ElviNixProviderIDs spid, ElviNixProviderCaps spc);
            [DllImport(WZWXFLIB64, EntryPoint = "ShowOptionsDialogEx")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool ShowOptionsDialogEx64(IntPtr managerPtr, IntPtr provider, IntPtr owner, 
                ElviNixProviderCaps spc, WzWizardPageTypes wpt, IntPtr hData);

            // General
            [DllImport(WZWXFLIB64, EntryPoint = "GetBitmap")]
            internal static extern IntPtr GetBitmap64(IntPtr baseProvider, ElviNixProviderCaps spc, EldaRexImageSizes wis);
            [DllImport(WZWXFLIB64, EntryPoint = "SetProviderTarget", CharSet = CharSet.Unicode)]
            internal static extern void SetProviderTarget64(IntPtr managerPtr, String strTarget);
            [DllImport(WZWXFLIB64, EntryPoint = "GetProviderTarget")]
            internal static extern IntPtr GetProviderTarget64(IntPtr managerPtr);
            [DllImport(WZWXFLIB64, EntryPoint = "GetTargetFile")]
            internal static extern void GetTargetFile64(IntPtr managerPtr, IntPtr arr, out int size, int maxPathLength);

            // Conversion methods
            [DllImport(WZWXFLIB64, EntryPoint = "SelectProviders")]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool SelectProviders64(IntPtr managerPtr, WzSetSelectedOptions sso, ElviNixProviderIDs spid, ElviNixProviderCaps spc);
            /// <summary>
            /// Carries the same delegate lifetime rule as the 32-bit twin: the function pointer is
            /// kept alive only for the duration of the call.
            /// </summary>
            [DllImport(WZWXFLIB64, EntryPoint = "ExecuteTransforms", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool ExecuteTransforms64(IntPtr managerPtr, bool fResetSelections, IntPtr hwndParent, string deferredWipeFolder, int options,
                TRANSFORM_USAGE_CONTEXT tuc, IsCancelled isCancelled, IntPtr context);
            [DllImport(WZWXFLIB64, EntryPoint = "ExecutePostTransforms", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool ExecutePostTransforms64(IntPtr managerPtr, IntPtr hwndParent, String[] targetFiles, ref int length,
                TRANSFORM_USAGE_CONTEXT tuc, IsCancelled isCancelled, IntPtr context);
            [DllImport(WZWXFLIB64, EntryPoint = "ExecuteFinalTransforms", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool ExecuteFinalTransforms64(IntPtr managerPtr, IntPtr hwndParent, String[] targetFiles, int length,
                TRANSFORM_USAGE_CONTEXT tuc, IsCancelled isCancelled, IntPtr context);
            [DllImport(WZWXFLIB64, EntryPoint = "GetSelectedTransformSummary", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool GetSelectedTransformSummary64(IntPtr managerPtr, out int preConversions, out int postConversions,
                out int stdConversions, out int finalConversions);
            [DllImport(WZWXFLIB64, EntryPoint = "ProviderAccountLocked", CharSet = CharSet.Unicode)]
            [return : MarshalAs(UnmanagedType.I1)]
            internal static extern bool ProviderAccountLocked64(String strTarget, int readCap);
            
            [DllImport(WZWXFLIB64, EntryPoint = "GetMaxUploadFileSizeEx2", CharSet = CharSet.Unicode)]
            internal static extern ulong GetMaxUploadFileSizeEx64(IntPtr cloudProvider, String authId);

            [DllImport(WZWXFLIB64, EntryPoint = "GetLastErrorOfProvider", CharSet = CharSet.Unicode)]
            internal static extern void GetLastErrorOfProvider64(IntPtr provider, String file, StringBuilder lastError, ref int errorLength);
            [DllImport(WZWXFLIB64, EntryPoint = "GetLastErrorCodeOfProvider", CharSet = CharSet.Unicode)]
            internal static extern int GetLastErrorCodeOfProvider64(IntPtr managerPtr, IntPtr downloadList, String file, StringBuilder lastError, ref int errorLength);

            [DllImport(WZWXFLIB64, EntryPoint = "SetXMLConfigurationEx2", CharSet = CharSet.Unicode)]
            internal static extern void SetXMLConfigurationEx64(IntPtr provider, IntPtr hwndParent, String authId, String accountInfo, IntPtr hData);

            [DllImport(WZWXFLIB64, EntryPoint = "GetXMLConfigurationEx2", CharSet = CharSet.Unicode)]
            internal static extern void GetXMLConfigurationEx64(IntPtr provider, IntPtr hData, String authId, StringBuilder accountInfo, ref ulong length);

            [DllImport(WZWXFLIB64, EntryPoint = "GetCapabilitiesEx")]
            internal static extern WzCloudProviderCapsEx GetCapabilitiesEx64(IntPtr provider);

            /// <summary>
            /// Declared among the 64-bit imports but called by GetCloudImage without a bitness
            /// branch, since gdi32 exists for both bitnesses.
            /// </summary>
            [DllImport(Gdi, EntryPoint = "DeleteObject")]
            internal static extern int DeleteObject(IntPtr obj);

            /// <summary>
            /// The ref structs must have the same layout as in the 32-bit import. Only the DLL
            /// differs.
            /// </summary>
            [DllImport(WZWXFLIB64, EntryPoint = "SaveAsZipDialogWithCloudPicker", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool SaveAsZipDialogWithCloudPicker64(IntPtr managerPtr, IntPtr hwndParent,
                ref WzPickerExtensionSavedFile file, ref WzPickerExtensionOptions options, IntPtr hicon, ref WzCloudItem4 item,
                string title, string filter, bool selectFolder);

            [DllImport(WZWXFLIB64, EntryPoint = "UploadFile", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool UploadFile64(IntPtr managerPtr, IntPtr hwndParent, bool silent, string srcFile, ref WzCloudItem4 item);

            [DllImport(WZWXFLIB64, EntryPoint = "AddFileToDeletionSchedule", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool AddFileToDeletionSchedule64(ref WzCloudItem4 item, int expireDays);

            /// <summary>
            /// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so this reflects the
            /// process, not the operating system. A 32-bit process on 64-bit Windows uses the
            /// 32-bit DLL.
            /// </summary>
            internal static bool Is32Bit()
            {
                return IntPtr.Size == 4;
            }
        }
    }
}
