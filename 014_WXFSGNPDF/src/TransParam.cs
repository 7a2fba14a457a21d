/*
 * Carries the settings for one signing run: output path, password, reason, location, owner window
 * and certificate choice. The service fills the instance through SetSourceFile, SetCertFile and
 * Transform, then passes that same instance to the converter and to the worker thread.
 */
using System;

namespace WXFSGNPDF
{
    public class TransParam
    {
        private string outputFile;
        private string password;
        private string reason;
        private string signLocation;
        /// <summary>
        /// Native handle of the host window; IntPtr.Zero means there is no owner, and the worker
        /// thread then leaves the host window enabled.
        /// </summary>
        private IntPtr parentOwner;
        private string certFile;
        private string  certIssuer;
        private string certStoreName;
        private string certserialNumber;
        /// <summary>
        /// When true, the certificate is identified by store name, issuer and serial number; when
        /// false, by the CertFile path, matching the two branches in CheckCertificateExists.
        /// </summary>
        private bool isFromWindowsStore;
  
        public TransParam()
        {
            // Only OutputFile starts as an empty string; the other strings stay null until they
            // are set.
            outputFile = string.Empty;
        }
        public string OutputFile
        {
            get { return outputFile; }
            set { outputFile = value; }
        }

        public IntPtr ParentOwner
        {
            get { return parentOwner; }
            set { parentOwner = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public string Reason
        {
            get { return reason; }
            set { reason = value; }
        }

        public string SignLocation
        {
            get { return signLocation; }
            set { signLocation = value; }
        }
        

        public string CertFile
        {
            get { return certFile; }
            set { certFile = value; }
        }

        public bool IsFromWindowsStore
        {
            get { return isFromWindowsStore; }
            set { isFromWindowsStore = value; }
        }

        public string CertIssuer
        {
            get { return certIssuer; }
            set { certIssuer = value; }
        }

        public string CertStoreName
        {
            get {return certStoreName;}
            set {certStoreName = value;}
        }

        public string CertSerialNumber
        {
            get {return certserialNumber;}
            set {certserialNumber= value;}
        }
    }
}
