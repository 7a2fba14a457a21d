namespace MiraTia.API
{
    using System;
    using System.Text;

    /// <summary>
    /// Wrapper for libapi.
    /// </summary>
    public sealed class Zipping : IDisposable
    {
        /// <summary>
        /// Native context handle for this instance. It is nonzero from construction until Dispose,
        /// then IntPtr.Zero. The public methods pass it to the native library without checking, so
        /// call them only before Dispose.
        /// </summary>
        private IntPtr context;
        private static IntPtr CreateZipContext()
        {
            // Every private wrapper picks the 32- or 64-bit export with the same Is32Bit test. Any
            // new native call needs both branches, or it fails on one bitness only.
            if (NativeMethods.Is32Bit())
            {
                return NativeMethods.CreateZipContext32();
            }
            else
            {
                return NativeMethods.CreateZipContext64();
            }
        }

        private static void DestroyZipContext(IntPtr context)
        {
            if (NativeMethods.Is32Bit())
            {
                NativeMethods.DestroyZipContext32(context);
            }
            else
            {
                NativeMethods.DestroyZipContext64(context);
            }
        }

        private static void SetZipName(IntPtr context, string name)
        {
            if (NativeMethods.Is32Bit())
            {
                NativeMethods.SetZipName32(context, name);
            }
            else
            {
                NativeMethods.SetZipName64(context, name);
            }
        }

        private static void SetTempFolder(IntPtr context, string folder)
        {
            if (NativeMethods.Is32Bit())
            {
                NativeMethods.SetTempFolder32(context, folder);
            }
            else
            {
                NativeMethods.SetTempFolder64(context, folder);
            }
        }

        private static void AddFile(IntPtr context, string name)
        {
            if (NativeMethods.Is32Bit())
            {
                NativeMethods.AddFile32(context, name);
            }
            else
            {
                NativeMethods.AddFile64(context, name);
            }
        }

        private static void SetEncrypt(IntPtr context, Encryption method)
        {
            if (NativeMethods.Is32Bit())
            {
                NativeMethods.SetEncrypt32(context, method);
            }
            else
            {
                NativeMethods.SetEncrypt64(context, method);
            }
        }

        private static void SetPassword(IntPtr context, string password)
        {
            if (NativeMethods.Is32Bit())
            {
                NativeMethods.SetPassword32(context, password);
            }
            else
            {
                NativeMethods.SetPassword64(context, password);
            }
        }

        private static void SetCompression(IntPtr context, Compression method)
        {
            if (NativeMethods.Is32Bit())
            {
                NativeMethods.SetCompression32(context, method);
            }
            else
            {
                NativeMethods.SetCompression64(context, method);
            }
        }

        private static void SetDuplicateReferences(IntPtr context, bool value)
        {
            if (NativeMethods.Is32Bit())
            {
                NativeMethods.SetDuplicateReferences32(context, value);
            }
            else
            {
                NativeMethods.SetDuplicateReferences64(context, value);
            }
        }

        private static void SetIgnoreInUse(IntPtr context, bool value)
        {
            if (NativeMethods.Is32Bit())
            {
                NativeMethods.SetIgnoreInUse32(context, value);
            }
            else
            {
                NativeMethods.SetIgnoreInUse64(context, value);
            }
        }

        /// <summary>
        /// Returns the native status code. The public Zip treats 0 as success and any other value
        /// as failure.
        /// </summary>
        private static int Zip(IntPtr windowHandle, IntPtr context)
        {
            if (NativeMethods.Is32Bit())
            {
                return NativeMethods.Zip32(windowHandle, context);
            }
            else
            {
                return NativeMethods.Zip64(windowHandle, context);
            }
        }

        /// <summary>
        /// Unlike Zip and UnZip, the native result is already a bool and is passed through
        /// unchanged.
        /// </summary>
        private static bool ResultsNag(IntPtr windowHandle, IntPtr context)
        {
            if (NativeMethods.Is32Bit())
            {
                return NativeMethods.ResultsNag32(windowHandle, context);
            }
            else
            {
                return NativeMethods.ResultsNag64(windowHandle, context);
            }
        }

        private static void SetPublicKey(IntPtr context, string publicKey)
        {
            if (NativeMethods.Is32Bit())
            {
                NativeMethods.SetPublicKey32(context, publicKey);
            }
            else
            {
                NativeMethods.SetPublicKey64(context, publicKey);
            }
        }

        private static void SetPublicKeyResult(IntPtr context, PKCStatus result)
        {
            if (NativeMethods.Is32Bit())
            {
                NativeMethods.SetPublicKeyResult32(context, result);
            }
            else
            {
                NativeMethods.SetPublicKeyResult64(context, result);
            }
        }

        private static int UnZip(IntPtr windowHandle, IntPtr context)
        {
            if (NativeMethods.Is32Bit())
            {
                return NativeMethods.UnZip32(windowHandle, context);
            }
            else
            {
                return NativeMethods.UnZip64(windowHandle, context);
            }
        }

        /// <summary>
        /// The native call writes the path into a caller-supplied buffer. file is set from that
        /// buffer whatever the return code is, so on failure it may be empty.
        /// </summary>
        private static int GetFile(IntPtr windowHandle, IntPtr context, out string file, bool loaded)
        {
            // Capacity of 512 characters is the buffer size handed to the native call. A longer
            // path cannot come back through it.
            StringBuilder fileSB = new StringBuilder(512);
            int iReturn = 0;
            if (NativeMethods.Is32Bit())
            {
                iReturn = NativeMethods.GetFile32(windowHandle, context, fileSB, loaded);
            }
            else
            {
                iReturn = NativeMethods.GetFile64(windowHandle, context, fileSB, loaded);
            }

            file = fileSB.ToString();
            return iReturn;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Zipping"/> class, which 
        /// allows for interaction with the libapi zipping operations.
        /// </summary>
        public Zipping()
        {
            // Every other member depends on this handle, so it is created before anything else can
            // run.
            context = CreateZipContext();
            // A zero handle means the native side could not create a context. Throwing here means
            // a constructed instance always holds a nonzero context.
            if (context == IntPtr.Zero)
            {
                throw new OutOfMemoryException("CreateZipContext failed");
            }
        }

        /// <summary>
        /// Destructor of the Zipping class
        /// </summary>
        ~Zipping()
        {
            // Runs only if Dispose was not called, so the native context is still destroyed when
            // the object is collected.
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            // The native context is unmanaged, so it is released the same way whether disposing is
            // true or false. Zeroing it afterwards makes a second call, from Dispose or the
            // finalizer, do nothing.
            if (context != IntPtr.Zero)
            {
                DestroyZipContext(context);
                context = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Releases resources being used by Zipping instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Called after the context is destroyed, so the finalizer never runs a second destroy.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets the name of the ZIP we are dealing with.
        /// </summary>
        /// <param name="name">The zip name.</param>
        public void SetZipName(string name)
        {
            SetZipName(context, name);
        }

        /// <summary>
        /// Sets the temporary folder that libapi will use to store temporary files.
        /// </summary>
        /// <param name="folder">The folder to use.</param>
        public void SetTempFolder(string folder)
        {
            SetTempFolder(context, folder);
        }

        /// <summary>
        /// Adds a file to the list of files to operate on.
        /// </summary>
        /// <param name="file">The file to add.</param>
        public void AddFile(string file)
        {
            AddFile(context, file);
        }

        /// <summary>
        /// Sets the encryption method to use in zipping (does not apply to unzipping!).
        /// </summary>
        /// <param name="method">The encryption method to use.</param>
        public void SetEncrypt(Encryption method)
        {
            SetEncrypt(context, method);
        }

        /// <summary>
        /// Sets the password to use for encryption/decryption.
        /// </summary>
        /// <param name="password">The password to use.</param>
        public void SetPassword(string password)
        {
            SetPassword(context, password);
        }

        /// <summary>
        /// Sets the compression type to apply in the zipping operation (does not apply to unzipping!)
        /// </summary>
        /// <param name="method">The compression type to use.</param>
        public void SetCompression(Compression method)
        {
            SetCompression(context, method);
        }

        /// <summary>
        /// Sets whether duplicate references are allowed.  The default is to not allow duplicates.
        /// </summary>
        /// <param name="duplicateReferences">True if duplicates are allowed.</param>
        public void SetDuplicateReferences(bool duplicateReferences)
        {
            SetDuplicateReferences(context, duplicateReferences);
        }

        /// <summary>
        /// Sets whether to ignore files that are in use or not.  If ignore is false and the file is in use, zipping operations
        /// will fail.
        /// </summary>
        /// <param name="ignore">True if files that are in use should be ignored.</param>
        public void SetIgnoreInUse(bool ignore)
        {
            SetIgnoreInUse(context, ignore);
        }

        /// <summary>
        /// Do the zip operation.  If files are located in different directories, their paths
        /// will be preserved in the ZIP file.  The AddFile method should be called prior to this method.
        /// </summary>
        /// <param name="windowHandle">Window handle of the WindowsForm that this instance is running in.</param>
        /// <returns>If the operation succeeded or not.</returns>
        public bool Zip(IntPtr windowHandle)
        {
            // Only a native return of 0 counts as success.
            return Zip(windowHandle, context) == 0;
        }

        /// <summary>
        /// Check if the Results Nag Screen should be displayed (once per day).
        /// </summary>
        /// <param name="windowHandle">Window handle of the WindowsForm that this instance is running in.</param>
        /// <returns>If it is time to show this nag screen or not.</returns>
        public bool ResultsNag(IntPtr windowHandle)
        {
            // The native side decides whether the nag is due. Nothing here tracks the day.
            return ResultsNag(windowHandle, context);
        }

        /// <summary>
        /// Sets a public key to be used when zipping up a directory.  The public key
        /// is provided in the form of an XML blob.
        /// </summary>
        /// <param name="publicKey">The public key to use.</param>
        public void SetPublicKey(string publicKey)
        {
            SetPublicKey(context, publicKey);
        }

        /// <summary>
        /// Used to return the status of the privatekey-decryption-session.
        /// </summary>
        /// <param name="result">The return result of the privatekey-decryption-session.</param>
        public void SetPublicKeyResult(PKCStatus result)
        {
            SetPublicKeyResult(context, result);
        }

        /// <summary>
        /// Do the unzip operation.  If files are located in different directories, their paths
        /// will be preserved in the ZIP file.  The AddFile method should be called prior to this method.
        /// </summary>
        /// <param name="windowHandle">Window handle of the WindowsForm that this instance is running in.</param>
        /// <returns>If the operation succeeded or not.</returns>
        public bool UnZip(IntPtr windowHandle)
        {
            // Only a native return of 0 counts as success.
            return UnZip(windowHandle, context) == 0;
        }

        /// <summary>
        /// Get the unzipped file.  The AddFile method should be called prior to this method.
        /// </summary>
        /// <param name="windowHandle">Window handle of the WindowsForm that this instance is running in.</param>
        /// <param name="file">The file unzipped.</param>
        /// <param name="loaded">If the file is loaded.</param>
        /// <returns>If the operation succeeded or not.</returns>
        public bool GetZipFile(IntPtr windowHandle, out string file, bool loaded)
        {
            // Only a native return of 0 counts as success. file is still assigned on failure.
            return GetFile(windowHandle, context, out file, loaded) == 0;
        }
    }
}
