using System.Collections.Generic;

namespace SYRITRO.MetaDataUtil
{
    /// <summary>
    /// Selection of which metadata groups to clear. Only DocumentData is read by the document
    /// removers shown; each element is cast to DOCUMENTENUM there, so entries must be that enum
    /// boxed as object.
    /// </summary>
    class RemoveOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether [document information].
        /// </summary>
        /// <value><c>true</c> if [document information]; otherwise, <c>false</c>.</value>
        public bool DocumentInformation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [camera information].
        /// </summary>
        /// <value><c>true</c> if [camera information]; otherwise, <c>false</c>.</value>
        public bool CameraInformation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [GPSLocation information].
        /// </summary>
        /// <value><c>true</c> if [GPSLocation information]; otherwise, <c>false</c>.</value>
        public bool GPSLocationInformation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [image settings].
        /// </summary>
        /// <value><c>true</c> if [image settings]; otherwise, <c>false</c>.</value>
        public bool ImageSettings { get; set; }

        /// <summary>
        /// Gets or sets the document data.
        /// </summary>
        /// <value>The document data.</value>
        public List<object> DocumentData { get; set; }
    }
}
