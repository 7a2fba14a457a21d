// Stands in for WPF's System.Windows.Media.ImageSource (PresentationCore) in tests under Mono.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}
