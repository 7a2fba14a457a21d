using System;

namespace CloudStoragePicker
{
    public partial class FilesSortListBoxComparer
    {
        /// <summary>
        /// The date column a sort by time goes by (the pane's date column: modified, created or
        /// taken, as the pane's version names it).
        /// </summary>
        public Enum DateName { get; set; }
    }
}
