/*
 * Wraps the Windows Portable Devices and Shell COM calls that the portable-device entries use. It
 * creates shell items from known-folder GUIDs or parsing names, and it streams, creates, moves,
 * copies, deletes and renames objects on an open PortableDevice. Each device operation takes the
 * device and an object id (the part after the last '<' of an entry id), runs its COM work in a
 * delegate passed to StartNewTaskOnlyInSTA, and returns that task. COMExceptions from the device
 * calls go through HandleCOMException, which throws a service-specific exception for three known
 * codes and rethrows the original for any other code.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using ShellAPI;
using PortableDeviceApiLib;

namespace CloudStorageService.LocalPortableDevice
{
    /// <summary>
    /// Holds only static members and no fields, so callers need no instance or setup.
    /// </summary>
    internal class LocalPortableDeviceAPI
    {
        /// <summary>
        /// Resolves a known-folder GUID to a shell item with SHCreateItemInKnownFolder. The HRESULT
        /// is discarded, and the item comes straight from the out parameter.
        /// </summary>
        public static IShellItem GetShellItemByGuid(Guid itemGuid, KNOWN_FOLDER_FLAG flag = KNOWN_FOLDER_FLAG.KF_FLAG_DEFAULT)
        {
            IShellItem? item;
            NativeMethods.SHCreateItemInKnownFolder(itemGuid, flag, null, typeof(IShellItem).GUID, out item);
            return item;
        }

        /// <summary>
        /// Asks the shell item for its display name in the given SIGDN form and returns the string
        /// written to the out parameter. The call's return code is not examined.
        /// </summary>
        public static string GetShellItemRefPath(IShellItem item)
        {
            string? itemRefPath;
            item.GetDisplayName(unchecked((SIGDN)0x80028000), out itemRefPath);
            return itemRefPath;
        }

        /// <summary>
        /// Turns a shell parsing name (the part of an entry id before '&gt;') into an IShellItem,
        /// using a fresh bind context for the lookup. An HRESULT of zero returns the item; any
        /// other code yields null, which GetPortableDeviceShellEntry turns into
        /// CloudFolderNotFoundException.
        /// </summary>
        public static IShellItem? CreateItemWithParsingName(string id)
        {
			IBindCtx bindCtx = null;
			NativeMethods.CreateBindCtx(0, out bindCtx);
            IShellItem item;
            if (NativeMethods.SHCreateItemFromParsingName(id, bindCtx, typeof(IShellItem).GUID, out item) == 0)
            {
                return item;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the default resource of objectId into stream in 4096-byte chunks. IStream.Read
        /// reports the actual count through a pointer to the local bytesRead, which is why the
        /// method is unsafe. progress gets the running total after every chunk: a 10000-byte file
        /// reports 4096, 8192 and 10000, then 10000 again for the final zero-byte read that ends
        /// the loop.
        /// </summary>
        public static unsafe Task DownloadFile(string objectId, Stream stream, Action<long> progress, PortableDevice portableDevice)
        {
            return Task.Factory.StartNewTaskOnlyInSTA(() =>
            {
                try
                {
                    IPortableDeviceContent content;
                    portableDevice.Content(out content);

                    IPortableDeviceResources resources;
                    content.Transfer(out resources);

                    PortableDeviceApiLib.IStream? wpdStream = null;
                    uint optimalTransferSize = 0;
                    System.Runtime.InteropServices.ComTypes.IStream? sourceStream = null;

                    try
                    {
                        // The device fills optimalTransferSize here, but the copy loop below keeps
                        // its fixed 4096-byte buffer.
                        resources.GetStream(objectId, WPDPropertyKeys.WPD_RESOURCE_DEFAULT, 0, ref optimalTransferSize, out wpdStream);

                        // The WPD interop stream is cast to the framework IStream so that Read can
                        // take a byte array and a count pointer.
                        sourceStream = (System.Runtime.InteropServices.ComTypes.IStream?) wpdStream;

                        byte[] buffer = new byte[4096];
                        int bytesRead;
                        int bytesTotal = 0;

                        do
                        {
                            sourceStream.Read(buffer, (int)4096, new IntPtr(&bytesRead));
                            stream.Write(buffer, 0, bytesRead);
                            bytesTotal += bytesRead;
                            progress(bytesTotal);

                        } while (bytesRead > 0);
                    }
                    finally
                    {
                        // Both stream references are released in finally, so the COM streams are
                        // let go even when a read or the destination write throws.
                        if (sourceStream != null)
                            Marshal.ReleaseComObject(sourceStream);

                        if (wpdStream != null)
                            Marshal.ReleaseComObject(wpdStream);
                    }
                }
                catch (Exception ex)
                {
                    // HandleCOMException always throws, so a COM failure never falls through as
                    // success; any other exception is rethrown.
                    if (ex is COMException)
                    {
                        HandleCOMException(ex as COMException);
                    }
                    else throw ex;
                }
            });
        }

        /// <summary>
        /// Creates a new object under parentId and streams the stream's contents into it. The
        /// object is described up front with its parent id, its size from stream.Length (so the
        /// stream must support Length), the full name as the original file name and the name
        /// without extension as the object name. For example, "report.pdf" gives original name
        /// "report.pdf" and name "report". CreateObjectWithPropertiesAndData returns the
        /// destination stream and the buffer size the device prefers.
        /// </summary>
        public static unsafe Task UploadFile(string parentId, string newFileName, Stream stream, Action<long> progress, PortableDevice portableDevice)
        {
            return Task.Factory.StartNewTaskOnlyInSTA(() =>
            {
                try
                {
                    string fileExtension = Path.GetExtension(newFileName);
                    string fileName = Path.GetFileNameWithoutExtension(newFileName);

                    IPortableDeviceValues values;
                    IPortableDeviceContent content;
                    portableDevice.Content(out content);
                    values = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();
                    values.SetStringValue(ref WPDPropertyKeys.WPD_OBJECT_PARENT_ID, parentId);
                    values.SetUnsignedLargeIntegerValue(ref WPDPropertyKeys.WPD_OBJECT_SIZE, (ulong)stream.Length);
                    values.SetStringValue(ref WPDPropertyKeys.WPD_OBJECT_ORIGINAL_FILE_NAME, newFileName);
                    values.SetStringValue(ref WPDPropertyKeys.WPD_OBJECT_NAME, fileName);

                    PortableDeviceApiLib.IStream? wpdStream = null;
                    uint optimalTransferSize = 0;
                    string cookie = null;
                    content.CreateObjectWithPropertiesAndData(values, out wpdStream, ref optimalTransferSize, ref cookie);

                    System.Runtime.InteropServices.ComTypes.IStream? sourceStream = null;

                    try
                    {

                        sourceStream = (System.Runtime.InteropServices.ComTypes.IStream?) wpdStream;

                        // The buffer is sized to the device's preferred transfer size, and each
                        // read asks for at most that many bytes.
                        byte[] buffer = new byte[optimalTransferSize];
                        int bytesRead_Read;
                        int bytesTotal_Write = 0;

                        do
                        {
                            int bytesRead_Write = 0;
                            bytesRead_Read = stream.Read(buffer, 0, (int)optimalTransferSize);

                            // Writes exactly the bytes just read. The count the device reports as
                            // written, not the read count, feeds progress. The last pass reads 0
                            // bytes, writes nothing and reports the unchanged total before the
                            // loop exits.
                            sourceStream.Write(buffer, bytesRead_Read, new IntPtr(&bytesRead_Write));
                            bytesTotal_Write += bytesRead_Write;
                            progress(bytesTotal_Write);
                        } while (bytesRead_Read > 0);

                        // Commit finishes the object creation on the device once all data has been
                        // written.
                        sourceStream.Commit(0);
                    }
                    finally
                    {
                        if (sourceStream != null)
                            Marshal.ReleaseComObject(sourceStream);

                        if (wpdStream != null)
                            Marshal.ReleaseComObject(wpdStream);
                    }
                }
                catch (Exception ex)
                {
                    if (ex is COMException)
                    {
                        HandleCOMException(ex as COMException);
                    }
                    else throw ex;
                }
            });
        }

        /// <summary>
        /// Moves or copies one object into destFolderId, chosen by isMove, and returns the id the
        /// device reports for the resulting object. The id goes to WPD as a one-element PROPVARIANT
        /// collection. The string is copied to unmanaged memory as UTF-16, wrapped in a VT_LPWSTR
        /// PropVariant, marshaled to unmanaged memory, and read back as the interop
        /// tag_inner_PROPVARIANT that Add accepts.
        /// </summary>
        public static Task<string> MoveCopyObject(string objectId, string destFolderId, PortableDevice portableDevice, bool isMove)
        {
            return Task<string>.Factory.StartNewTaskOnlyInSTA(() =>
            {
                IPortableDeviceContent content;
                portableDevice.Content(out content);

                IPortableDevicePropVariantCollection propVariants = (IPortableDevicePropVariantCollection)new PortableDeviceTypesLib.PortableDevicePropVariantCollection();
                IPortableDevicePropVariantCollection results = (IPortableDevicePropVariantCollection)new PortableDeviceTypesLib.PortableDevicePropVariantCollection();
                var source = IntPtr.Zero;
                var pv = IntPtr.Zero;
                try
                {
                    source = Marshal.StringToHGlobalUni(objectId);

                    PropVariant propVar = new PropVariant();
                    propVar.variantType = (short)VarEnum.VT_LPWSTR;
                    propVar.pointerValue = source;

                    pv = Marshal.AllocHGlobal(Marshal.SizeOf(propVar));
                    Marshal.StructureToPtr(propVar, pv, false);

                    tag_inner_PROPVARIANT parm = (tag_inner_PROPVARIANT)Marshal.PtrToStructure(pv, typeof(tag_inner_PROPVARIANT));

                    propVariants.Add(ref parm);

                    if (isMove)
                    {
                        content.Move(propVariants, destFolderId, ref results);
                    }
                    else
                    {
                        content.Copy(propVariants, destFolderId, ref results);
                    }

                    tag_inner_PROPVARIANT newObject;
                    newObject = new tag_inner_PROPVARIANT();

                    // The first result entry belongs to the single object sent. It is marshaled
                    // back into a PropVariant so its string pointer can be read as the new object
                    // id, and the temporary buffer is freed right after.
                    results.GetAt(0u, ref newObject);
                    var result = Marshal.AllocHGlobal(Marshal.SizeOf(newObject));
                    Marshal.StructureToPtr(newObject, result, false);

                    PropVariant returnObject = (PropVariant)Marshal.PtrToStructure(result, typeof(PropVariant));
                    var returnObjectId = Marshal.PtrToStringUni(returnObject.pointerValue);
                    Marshal.FreeHGlobal(result);
                    return returnObjectId;
                }
                catch (Exception ex)
                {
                    // Known COM codes become service exceptions inside HandleCOMException;
                    // anything else, including other COM errors, is rethrown here.
                    if (ex is COMException)
                    {
                        HandleCOMException(ex as COMException);
                    }
                    throw ex;
                }
                finally
                {
                    // Frees the PropVariant buffer and the UTF-16 copy of objectId on every path.
                    // Both start as IntPtr.Zero, which FreeHGlobal ignores, so this is harmless if
                    // an allocation never happened.
                    Marshal.FreeHGlobal(pv);
                    Marshal.FreeHGlobal(source);
                }
            });
        }

        /// <summary>
        /// Deletes one object. The device's options for the delete command are read first to learn
        /// whether recursive delete is supported: a reported value of 1 passes 1 to Delete, and
        /// anything else passes 0. The object id is packed into a one-item PROPVARIANT collection
        /// in the same way as in MoveCopyObject.
        /// </summary>
        public static Task Delete(string objectId, PortableDevice portableDevice)
        {
            return Task.Factory.StartNewTaskOnlyInSTA(() =>
            {
                try
                {
                    IPortableDeviceContent content;
                    portableDevice.Content(out content);
                    IPortableDeviceCapabilities capabilities;
                    portableDevice.Capabilities(out capabilities);
                    IPortableDeviceValues commandOptionVals;
                    capabilities.GetCommandOptions(WPDPropertyKeys.WPD_COMMAND_OBJECT_MANAGEMENT_DELETE_OBJECTS, out commandOptionVals);
                    int isRecursiveCmdSupported;
                    commandOptionVals.GetBoolValue(WPDPropertyKeys.WPD_OPTION_OBJECT_MANAGEMENT_RECURSIVE_DELETE_SUPPORTED, out isRecursiveCmdSupported);

                    IPortableDevicePropVariantCollection objectsToDelete = (IPortableDevicePropVariantCollection)new PortableDeviceTypesLib.PortableDevicePropVariantCollection();
                    IPortableDevicePropVariantCollection results = (IPortableDevicePropVariantCollection)new PortableDeviceTypesLib.PortableDevicePropVariantCollection();
                    var source = IntPtr.Zero;
                    var pv = IntPtr.Zero;

                    try
                    {
                        source = Marshal.StringToHGlobalUni(objectId);

                        PropVariant propVar = new PropVariant();
                        propVar.variantType = (short)VarEnum.VT_LPWSTR;
                        propVar.pointerValue = source;

                        pv = Marshal.AllocHGlobal(Marshal.SizeOf(propVar));
                        Marshal.StructureToPtr(propVar, pv, false);

                        tag_inner_PROPVARIANT parm = (tag_inner_PROPVARIANT)Marshal.PtrToStructure(pv, typeof(tag_inner_PROPVARIANT));

                        objectsToDelete.Add(ref parm);
                        content.Delete((uint)(isRecursiveCmdSupported == 1 ? 1 : 0), objectsToDelete, ref results);
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(pv);
                        Marshal.FreeHGlobal(source);
                    }
                }
                catch (Exception ex)
                {
                    if (ex is COMException)
                    {
                        HandleCOMException(ex as COMException);
                    }
                    else throw ex;
                }
            });
        }

        /// <summary>
        /// Renames an object by writing both name properties in one SetValues call: the full name
        /// as the original file name and the name without extension as the object name. The
        /// attributes of WPD_OBJECT_NAME are fetched first; their values are not used, but a COM
        /// failure there goes through HandleCOMException before anything is written.
        /// </summary>
        public static Task Rename(string objectId, string name, PortableDevice portableDevice)
        {

            return Task.Factory.StartNewTaskOnlyInSTA(() =>
            {
                try
                {
                    IPortableDeviceValues resultValues;
                    IPortableDeviceContent content;
                    portableDevice.Content(out content);

                    IPortableDeviceProperties props;
                    content.Properties(out props);

                    props.GetPropertyAttributes(objectId, ref WPDPropertyKeys.WPD_OBJECT_NAME,
                        out resultValues);


                    IPortableDeviceValues setValues;
                    setValues = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();

                    setValues.SetStringValue(ref WPDPropertyKeys.WPD_OBJECT_ORIGINAL_FILE_NAME, name);
                    setValues.SetStringValue(ref WPDPropertyKeys.WPD_OBJECT_NAME, Path.GetFileNameWithoutExtension(name));

                    IPortableDeviceValues results;
                    props.SetValues(objectId, setValues, out results);

                }
                catch (Exception ex)
                {
                    if (ex is COMException)
                    {
                        HandleCOMException(ex as COMException);
                    }
                    else throw ex;
                }
            });
        }

        /// <summary>
        /// Maps a COMException to the service's exception types by HRESULT. Three specific codes
        /// each raise their own exception, and the first keeps the original as its inner exception;
        /// every other code rethrows the original. The method never returns normally, so callers
        /// can treat a call to it as a throw.
        /// </summary>
        public static void HandleCOMException(COMException ex)
        {
            uint code = (uint)ex.ErrorCode;
            if ((uint)code == 0x802A0002)
            {
                throw new CloudConnectionClosedException(ex);
            }
            if ((uint)code == 0x80070490)
            {
                throw new CloudFolderNotFoundException();
            }
            if ((uint)code == 0x80004005)
            {
                throw new CloudUnspecifiedException();
            }
            throw ex;
        }
    }
}
