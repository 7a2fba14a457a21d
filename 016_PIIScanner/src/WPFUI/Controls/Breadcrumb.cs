/*
 * Holds one breadcrumb entry: a title string and an integer level, both settable.
 */
namespace PIIScanner.WPFUI.Controls
{
    public class Breadcrumb
    {
        public string Title { get; set; }

        public int Level { get; set; }
    }
}
