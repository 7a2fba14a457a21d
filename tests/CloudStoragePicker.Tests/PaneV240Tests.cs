using System.Threading.Tasks;
using CloudStoragePicker.V240.WPFUI;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// V240 pane logic that names no WPF type (WPF doesn't run under Mono).
    /// </summary>
    public class PaneV240Tests
    {
        [Fact]
        public void EditManagerWaitsUntilTheRenameEnds()
        {
            FilePaneEditManager manager = null;
            var stopped = false;
            // The finish action ends the edit later, from another thread, as the editor's
            // lost-focus handler does; Wait pumps messages until then.
            manager = new FilePaneEditManager(() => Task.Delay(200).ContinueWith(t => { stopped = true; manager.Stop(); }));
            manager.Start();

            Assert.True(manager.Wait());
            Assert.True(stopped);
        }

        [Fact]
        public void EditManagerReleasesAWaiterWithFalseWhenTheEditRestarts()
        {
            FilePaneEditManager manager = null;
            manager = new FilePaneEditManager(() => manager.Restart());
            manager.Start();

            Assert.False(manager.Wait());
        }
    }
}
