using System;

namespace CloudStoragePicker
{
    /// <summary>
    /// A pinned item is no longer where its pin says (moved, renamed, deleted, or its account gone).
    /// </summary>
    public class PinItemNotFoundException : Exception
    {
        public PinItemNotFoundException()
            : base("The pinned item could not be found. It may have been moved, renamed or deleted.")
        {
        }
    }
}
