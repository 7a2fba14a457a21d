/*
 * Exception types for cloud operation failures. Each one derives from IOException, or from
 * FileNotFoundException for the not-found case, so a handler for IOException catches every one of
 * them. Fifteen of the seventeen types also implement ICloudException, which lets callers catch
 * that group through the interface; CloudPreconditionFailedException and CloudNotModifiedException
 * do not implement it. The constructors only pass a message, a file name and an inner exception up
 * to the base class, so each type wraps a lower-level cause and does no work of its own.
 * Constructors with no message argument pass null, which leaves the base class to supply its
 * default message text.
 */
using System;
using System.IO;

namespace RecipientService
{
    /// <summary>
    /// Takes both a caller message and the inner exception; this type has no constructor without a
    /// message.
    /// </summary>
    public class CloudRestrictedContentException : IOException, ICloudException
    {
        public CloudRestrictedContentException(string message, Exception innerException) :
            base(message, innerException)
        {
        }
    }

    public class CloudForbiddenException : IOException, ICloudException
    {
        /// <summary>
        /// Passing null as the message makes Message fall back to the framework's default text,
        /// while InnerException keeps the cause.
        /// </summary>
        public CloudForbiddenException(Exception innerException) :
            base(null, innerException)
        {
        }

        public CloudForbiddenException(string message, Exception innerException) :
            base(message, innerException)
        {
        }
    }

    public partial class CloudNameTooLongException : IOException, ICloudException
    {
        public CloudNameTooLongException(string message, Exception innerException) :
            base(message, innerException)
        {
        }

        public CloudNameTooLongException(Exception innerException) :
            base(null, innerException)
        {
        }
    }

    public class CloudPathTooLongException : IOException, ICloudException
    {
        public CloudPathTooLongException(string message, Exception innerException) :
            base(message, innerException)
        {
        }

        public CloudPathTooLongException(Exception innerException) :
            base(null, innerException)
        {
        }
    }

    /// <summary>
    /// Derives from FileNotFoundException, so handlers can read the FileName property; the
    /// overloads that take no fileName leave it null.
    /// </summary>
    public class CloudFileNotFoundException : FileNotFoundException, ICloudException
    {
        public CloudFileNotFoundException(string message, string fileName, Exception innerException) :
            base(message, fileName, innerException)
        {
        }

        public CloudFileNotFoundException(string fileName, Exception innerException) :
            base(null, fileName, innerException)
        {
        }

        /// <summary>
        /// The only constructor in this file without an inner exception, so InnerException stays
        /// null.
        /// </summary>
        public CloudFileNotFoundException(string fileName) :
            base(null, fileName)
        {
        }

        public CloudFileNotFoundException(Exception innerException) :
            base(null, innerException)
        {
        }
    }

    public class CloudArchiveFileNotSupportedException : IOException, ICloudException
    {
        public CloudArchiveFileNotSupportedException(string message, Exception innerException) :
            base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Not an ICloudException, so a catch filtered on that interface lets it through; only
    /// IOException handlers see it.
    /// </summary>
    public class CloudPreconditionFailedException : IOException
    {
        public CloudPreconditionFailedException(string message, Exception innerException) :
            base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Like CloudPreconditionFailedException, this type is outside the ICloudException group.
    /// </summary>
    public class CloudNotModifiedException : IOException
    {
        public CloudNotModifiedException(string message, Exception innerException) :
            base(message, innerException)
        {
        }
    }

    public class CloudInternalServerErrorException : IOException, ICloudException
    {
        public CloudInternalServerErrorException(Exception innerException) :
            base(null, innerException)
        {
        }
    }

    public class CloudRequestThrottledException : IOException, ICloudException
    {
        public CloudRequestThrottledException(Exception innerException) :
            base(null, innerException)
        {
        }
    }

    public class CloudRequestEntityTooLargeException : IOException, ICloudException
    {
        public CloudRequestEntityTooLargeException(Exception innerException) :
            base(null, innerException)
        {
        }
    }

    public class CloudReceiveFailureException : IOException, ICloudException
    {
        public CloudReceiveFailureException(Exception innerException) :
            base(null, innerException)
        {
        }
    }

    public class CloudServiceUnavailableException : IOException, ICloudException
    {
        public CloudServiceUnavailableException(Exception innerException) :
            base(null, innerException)
        {
        }
    }

    public class CloudNoNetworkConnnectionException : IOException, ICloudException
    {
        public CloudNoNetworkConnnectionException(Exception innerException) :
            base(null, innerException)
        {
        }
    }

    public class CloudConnectFailureException : IOException, ICloudException
    {
        public CloudConnectFailureException(Exception innerException) :
            base(null, innerException)
        {
        }
    }

    public class CloudConnectionClosedException : IOException, ICloudException
    {
        public CloudConnectionClosedException(Exception innerException) :
            base(null, innerException
            )
        {
        }
    }

    public class CloudTimeOutException : IOException, ICloudException
    {
        public CloudTimeOutException(Exception innerException) :
            base(null, innerException)
        {
        }
    }
}
