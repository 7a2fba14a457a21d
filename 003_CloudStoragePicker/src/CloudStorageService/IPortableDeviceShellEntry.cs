using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService
{
    /// <summary>
    /// An entry of a portable device that the Windows shell shows too: its shell item (an
    /// IShellItem) and the shell's id of it.
    /// </summary>
    public interface IPortableDeviceShellEntry
    {
        Task<object> GetPortableDeviceShellEntry(CancellationToken cancellationToken = default(CancellationToken));

        string GetShellItemId();
    }
}
