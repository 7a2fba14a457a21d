/*
 * Holds the age-range filter values bound to the view: the access-days threshold and the number of
 * files to show, both as strings. The min and max day limits are read once from GalroVelEx at
 * construction. A setter that changes a value passes values to RefreshListViewTimer.Start before
 * storing the new one, so RefreshListViewTimer must be assigned before either setter runs.
 */
using GalroVel.Commands;
using GalroVel.Controls;
using GalroVel.Properties;


namespace GalroVel.ViewModel
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class AgeRangeViewModel : Model.ControlModel.ControlBaseModel
    {
        /// <summary>
        /// Text of the days threshold; it starts as MinAccessDays.
        /// </summary>
        private string _daysOfAccessedMoreThan;

        private int _minAccessDays;

        private int _maxAccessDays;

        private RefreshListViewTimer _refreshListViewTimer;

        /// <summary>
        /// The count in force before the last change, which the CountOfShowFiles getter compares
        /// against.
        /// </summary>
        private string _previousCountOfShowFiles;

        public AgeRangeViewModel(int rowIndex, ListViewNavigator listViewNavigator, IBGTViewModels bGTViewModels)
            : base(rowIndex, 0, listViewNavigator, bGTViewModels)
        {
            // The cast assumes GalroVelInfo is a GalroVelEx; if it is not, this throws a
            // NullReferenceException.
            this._minAccessDays = ((this.ListViewNavigator.GalroVelInfo as GalroVelEx).GetMinAccessDays());
            this._maxAccessDays = ((this.ListViewNavigator.GalroVelInfo as GalroVelEx).GetMaxAccessDays());
            this._daysOfAccessedMoreThan = MinAccessDays.ToString();
            this._previousCountOfShowFiles = this.FilesShowingCount = "0";
         }

        #region Property

        public RefreshListViewTimer RefreshListViewTimer
        {
            get
            {
                return _refreshListViewTimer;
            }
            set
            {
                _refreshListViewTimer = value;
            }
        }

        public string FilesShowingCount { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string CountOfShowFiles
        {
            get
            {
                // A count of "0" reads as the all-files resource text once a non-zero count came
                // before it. Example: set "5", then "0", and this returns NUMERICUPDOWN_INPUT_ALL
                // instead of "0". Right after construction both values are "0", so "0" is shown.
                if (FilesShowingCount == "0")
                {
                    if (_previousCountOfShowFiles=="0")
                    {
                       return FilesShowingCount;
                    }
                    else
                       return Resources.NUMERICUPDOWN_INPUT_ALL;
                }
                else
                    return FilesShowingCount;
            }
            set
            {
                // Also runs when "0" is set again, restarting the timer. Start receives the old
                // count and the current days.
                if (this.FilesShowingCount != value || value == "0")
                {
                    this._refreshListViewTimer.Start(this.FilesShowingCount, this.DaysOfAccessedMoreThan);
                    _previousCountOfShowFiles =this.FilesShowingCount;
                    this.FilesShowingCount = value;
                    
                    Notify("CountOfShowFiles");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string DaysOfAccessedMoreThan
        {
            get
            {
                return _daysOfAccessedMoreThan;
            }
            set
            {
                if (this._daysOfAccessedMoreThan != value)
                {
                    // Start gets the previous days value, because the field is updated after the
                    // call. The count it gets may be the all-files text rather than a number.
                    this._refreshListViewTimer.Start(this.CountOfShowFiles, this._daysOfAccessedMoreThan);
                    this._daysOfAccessedMoreThan = value;
                    
                    Notify("DaysOfAccessedMoreThan");
                }
            }
        }
        [System.Reflection.Obfuscation(Exclude = true)]
        public int MinAccessDays
        {
            get
            {
                return this._minAccessDays;
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public int MaxAccessDays
        {
            get
            {
                return this._maxAccessDays;
            }
        }

        #endregion
    }
}
