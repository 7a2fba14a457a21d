using System;

namespace CloudStoragePicker
{
    public partial class FilesSortListBoxComparer
    {
        /// <summary>
        /// The 2.40 pane's form: the column, the date column the time goes by, the order.
        /// </summary>
        public FilesSortListBoxComparer(Enum sortPropertyName, Enum dateName, bool ascendingSort)
            : this(sortPropertyName, ascendingSort)
        {
            DateName = dateName;
        }
    }
}
