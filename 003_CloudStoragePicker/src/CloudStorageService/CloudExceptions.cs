/*
 * Defines the cloud-storage exception types. Each one derives from the standard exception whose
 * catch blocks should also see it, and each carries the ICloudException marker, so a handler can
 * catch by standard kind or test for the marker to recognise any cloud failure. Most types share
 * one pattern of four constructors. The unknown, rate-limit and thumbnail-retry types instead
 * carry a code or a wait in seconds, set only at construction. None adds behavior beyond storing
 * these values.
 */
using System;
using System.IO;

namespace CloudStorageService
{
    /// <summary>
    /// Marks an exception as a cloud-storage failure, so handlers can tell it from other errors.
    /// The rest of the Cloud*Exception family (file not found, forbidden, connection failures...)
    /// is built from 028_RecipientService/src/CloudHttpClientProvider.cs (namespace RecipientService).
    /// </summary>
    public interface ICloudException
    {
    }

    /// <summary>
    /// Derives from IOException, so catch (IOException) handles it along with the other IO-based
    /// types here. The four constructors map straight onto the base: none, a message, an inner
    /// exception only, or both. The inner-only form passes a null message, so Message falls back to
    /// the base type's default text while InnerException keeps the cause. The same pattern repeats
    /// in each four-constructor type below.
    /// </summary>
    public class CloudAccessDeniedException : IOException, ICloudException
    {
        public CloudAccessDeniedException() : base() { }
        public CloudAccessDeniedException(string message) : base(message) { }
        public CloudAccessDeniedException(Exception innerException) : base(null, innerException) { }
        public CloudAccessDeniedException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Another IOException-based type that carries no extra data, so a handler tells it from the
    /// others only by its type.
    /// </summary>
    public class CloudDuplicateFileNameException : IOException, ICloudException
    {
        public CloudDuplicateFileNameException() : base() { }
        public CloudDuplicateFileNameException(string message) : base(message) { }
        public CloudDuplicateFileNameException(Exception innerException) : base(null, innerException) { }
        public CloudDuplicateFileNameException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// IOException-based with the same four constructors; it checks nothing itself and only carries
    /// the failure.
    /// </summary>
    public class CloudInvaildFileNameException : IOException, ICloudException
    {
        public CloudInvaildFileNameException() : base() { }
        public CloudInvaildFileNameException(string message) : base(message) { }
        public CloudInvaildFileNameException(Exception innerException) : base(null, innerException) { }
        public CloudInvaildFileNameException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// IOException-based and told apart from the other IO types only by its type.
    /// </summary>
    public class CloudKeepAliveFailureException : IOException, ICloudException
    {
        public CloudKeepAliveFailureException() : base() { }
        public CloudKeepAliveFailureException(string message) : base(message) { }
        public CloudKeepAliveFailureException(Exception innerException) : base(null, innerException) { }
        public CloudKeepAliveFailureException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// IOException-based with no field for the amount of space involved; only the message can
    /// describe it.
    /// </summary>
    public class CloudNoEnoughSpaceException : IOException, ICloudException
    {
        public CloudNoEnoughSpaceException() : base() { }
        public CloudNoEnoughSpaceException(string message) : base(message) { }
        public CloudNoEnoughSpaceException(Exception innerException) : base(null, innerException) { }
        public CloudNoEnoughSpaceException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// IOException-based and holds no count; the limit itself is not stored here.
    /// </summary>
    public class CloudPinExceedTheLimitNumberException : IOException, ICloudException
    {
        public CloudPinExceedTheLimitNumberException() : base() { }
        public CloudPinExceedTheLimitNumberException(string message) : base(message) { }
        public CloudPinExceedTheLimitNumberException(Exception innerException) : base(null, innerException) { }
        public CloudPinExceedTheLimitNumberException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Marks a thumbnail as absent, unlike CloudThumbnailRetryException below, which also carries a
    /// delay; both derive from IOException, so handlers tell them apart by type.
    /// </summary>
    public class CloudThumbnailNotFoundException : IOException, ICloudException
    {
        public CloudThumbnailNotFoundException() : base() { }
        public CloudThumbnailNotFoundException(string message) : base(message) { }
        public CloudThumbnailNotFoundException(Exception innerException) : base(null, innerException) { }
        public CloudThumbnailNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// An IOException-based failure with no code attached, whereas CloudUnknownException below
    /// keeps the service's code.
    /// </summary>
    public class CloudUnspecifiedException : IOException, ICloudException
    {
        public CloudUnspecifiedException() : base() { }
        public CloudUnspecifiedException(string message) : base(message) { }
        public CloudUnspecifiedException(Exception innerException) : base(null, innerException) { }
        public CloudUnspecifiedException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// From here the not-supported types derive from NotSupportedException rather than IOException,
    /// so catch (NotSupportedException) catches them but catch (IOException) does not.
    /// </summary>
    public class CloudCopyNotSupportException : NotSupportedException, ICloudException
    {
        public CloudCopyNotSupportException() : base() { }
        public CloudCopyNotSupportException(string message) : base(message) { }
        public CloudCopyNotSupportException(Exception innerException) : base(null, innerException) { }
        public CloudCopyNotSupportException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class CloudCreateFileNotSupportException : NotSupportedException, ICloudException
    {
        public CloudCreateFileNotSupportException() : base() { }
        public CloudCreateFileNotSupportException(string message) : base(message) { }
        public CloudCreateFileNotSupportException(Exception innerException) : base(null, innerException) { }
        public CloudCreateFileNotSupportException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class CloudCreateFolderNotSupportException : NotSupportedException, ICloudException
    {
        public CloudCreateFolderNotSupportException() : base() { }
        public CloudCreateFolderNotSupportException(string message) : base(message) { }
        public CloudCreateFolderNotSupportException(Exception innerException) : base(null, innerException) { }
        public CloudCreateFolderNotSupportException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class CloudDeleteNotSupportException : NotSupportedException, ICloudException
    {
        public CloudDeleteNotSupportException() : base() { }
        public CloudDeleteNotSupportException(string message) : base(message) { }
        public CloudDeleteNotSupportException(Exception innerException) : base(null, innerException) { }
        public CloudDeleteNotSupportException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class CloudMoveNotSupportException : NotSupportedException, ICloudException
    {
        public CloudMoveNotSupportException() : base() { }
        public CloudMoveNotSupportException(string message) : base(message) { }
        public CloudMoveNotSupportException(Exception innerException) : base(null, innerException) { }
        public CloudMoveNotSupportException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class CloudRenameNotSupportException : NotSupportedException, ICloudException
    {
        public CloudRenameNotSupportException() : base() { }
        public CloudRenameNotSupportException(string message) : base(message) { }
        public CloudRenameNotSupportException(Exception innerException) : base(null, innerException) { }
        public CloudRenameNotSupportException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class CloudShareFolderNotSupportException : NotSupportedException, ICloudException
    {
        public CloudShareFolderNotSupportException() : base() { }
        public CloudShareFolderNotSupportException(string message) : base(message) { }
        public CloudShareFolderNotSupportException(Exception innerException) : base(null, innerException) { }
        public CloudShareFolderNotSupportException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// DirectoryNotFoundException is itself an IOException, so this type is caught both as a
    /// missing directory and by any catch (IOException).
    /// </summary>
    public class CloudFolderNotFoundException : DirectoryNotFoundException, ICloudException
    {
        public CloudFolderNotFoundException() : base() { }
        public CloudFolderNotFoundException(string message) : base(message) { }
        public CloudFolderNotFoundException(Exception innerException) : base(null, innerException) { }
        public CloudFolderNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// UnauthorizedAccessException is not an IOException, so unlike CloudAccessDeniedException
    /// above, this type is not caught by catch (IOException) handlers.
    /// </summary>
    public class CloudUnauthorizedAccessException : UnauthorizedAccessException, ICloudException
    {
        public CloudUnauthorizedAccessException() : base() { }
        public CloudUnauthorizedAccessException(string message) : base(message) { }
        public CloudUnauthorizedAccessException(Exception innerException) : base(null, innerException) { }
        public CloudUnauthorizedAccessException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Derives from OperationCanceledException, so code that catches OperationCanceledException
    /// also catches this.
    /// </summary>
    public class CloudOperationIgnoredByUserException : OperationCanceledException, ICloudException
    {
        public CloudOperationIgnoredByUserException() : base() { }
        public CloudOperationIgnoredByUserException(string message) : base(message) { }
        public CloudOperationIgnoredByUserException(Exception innerException) : base(null, innerException) { }
        public CloudOperationIgnoredByUserException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// An error the service reported with a code that has no exception of its own.
    /// </summary>
    public class CloudUnknownException : IOException, ICloudException
    {
        /// <summary>
        /// Null unless the three-argument constructor is used, since the other two constructors
        /// leave it unset.
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// There is no parameterless or message-only form, so every construction passes an
        /// inner-exception argument.
        /// </summary>
        public CloudUnknownException(Exception innerException) : base(null, innerException) { }
        public CloudUnknownException(string message, Exception innerException) : base(message, innerException) { }
        public CloudUnknownException(string message, string code, Exception innerException) : base(message, innerException)
        {
            Code = code;
        }
    }

    /// <summary>
    /// The service asks the caller to wait DelaySeconds before trying again.
    /// </summary>
    public class CloudRateLimitException : IOException, ICloudException
    {
        /// <summary>
        /// The number of seconds to wait, stored exactly as passed; there is no range check, so 0
        /// or a negative value reaches the handler unchanged.
        /// </summary>
        public int DelaySeconds { get; private set; }

        /// <summary>
        /// This is the only constructor, so every instance is built with a message, a delay and an
        /// inner-exception argument.
        /// </summary>
        public CloudRateLimitException(string message, int delaySeconds, Exception innerException) : base(message, innerException)
        {
            DelaySeconds = delaySeconds;
        }
    }

    /// <summary>
    /// The thumbnail is not ready yet; ask again after DelaySeconds.
    /// </summary>
    public class CloudThumbnailRetryException : IOException, ICloudException
    {
        /// <summary>
        /// Stored as passed with no range check, the same as CloudRateLimitException's delay.
        /// </summary>
        public int DelaySeconds { get; private set; }

        /// <summary>
        /// The only constructor, so a retry delay is always supplied when the exception is created.
        /// </summary>
        public CloudThumbnailRetryException(string message, int delaySeconds, Exception innerException) : base(message, innerException)
        {
            DelaySeconds = delaySeconds;
        }
    }
}
