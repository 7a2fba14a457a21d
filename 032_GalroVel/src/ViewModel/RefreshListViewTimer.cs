using System;
using System.Windows.Threading;

namespace GalroVel.ViewModel
{
    /// <summary>
    /// Refreshes the file list a moment after the age or count box changed, so typing does not
    /// refilter on every key. Start restarts the wait; when it runs out the list is filtered again
    /// unless both values are back to the ones given to Start.
    /// </summary>
    public class RefreshListViewTimer
    {
        private readonly string _allText;
        private readonly AgeRangeViewModel _ageRangeViewModel;
        private readonly FilesVisibilityViewModel _filesVisibilityViewModel;
        private readonly ListViewNavigator _listViewNavigator;
        private readonly DispatcherTimer _timer;
        private string _oldCount;
        private string _oldDays;

        public RefreshListViewTimer(string allText, AgeRangeViewModel ageRangeViewModel, FilesVisibilityViewModel filesVisibilityViewModel, ListViewNavigator listViewNavigator)
        {
            _allText = allText;
            _ageRangeViewModel = ageRangeViewModel;
            _filesVisibilityViewModel = filesVisibilityViewModel;
            _listViewNavigator = listViewNavigator;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            _timer.Tick += OnTick;
        }

        public void Start(string oldCount, string oldDays)
        {
            _timer.Stop();
            _oldCount = oldCount;
            _oldDays = oldDays;
            _timer.Start();
        }

        private void OnTick(object sender, EventArgs e)
        {
            _timer.Stop();
            string count = _ageRangeViewModel.FilesShowingCount == _allText ? "0" : _ageRangeViewModel.FilesShowingCount;
            if (count == _oldCount && _ageRangeViewModel.DaysOfAccessedMoreThan == _oldDays)
            {
                return;
            }
            _listViewNavigator.FilterFiles();
        }
    }
}
