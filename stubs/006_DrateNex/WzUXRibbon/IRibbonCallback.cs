// Stands in for the product's ribbon library WzUXRibbon (proprietary, not served): the callback
// interface its ribbon control calls, with only the member the glue implements, and the native
// ribbon callback the host registers (an opaque native object).
namespace WzUXRibbon
{
    public interface IRibbonCallback
    {
        void OnPaneTabStops(int wparam, int lparam);
    }

    /// <summary>The native ribbon callback (C++ object), held by pointer only.</summary>
    internal struct IWzUXRibbonCallback
    {
    }
}
