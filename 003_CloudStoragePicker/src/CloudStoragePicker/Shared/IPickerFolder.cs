using System.Threading;
using System.Threading.Tasks;

namespace CloudStoragePicker
{
    /// <summary>
    /// A folder of the picker: it lists its entries.
    /// </summary>
    public interface IPickerFolder : IPickerEntry
    {
        Task<IPickerEntry[]> List(CancellationToken cancellationToken);
    }
}
