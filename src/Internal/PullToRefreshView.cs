/*
 * Holds pull-to-refresh state for the grid in properties that raise change notifications, and lays
 * out no children itself. Setting Progress clamps it to the range 0 to 100. Reaching 100 with
 * AutoStartCommand on raises PullToRefresh, executes PullToRefreshCommand, then resets Progress to
 * 0 and hides the view.
 */
using System;
using Xamarin.Forms;
using DevExpress.Mobile.Core;
using System.Windows.Input;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class PullToRefreshView : Layout<View> {        
        //Props
        int progress = 0;
        bool visibility = false;
        Color barColor;
        protected override void LayoutChildren(double x, double y, double width, double height) {
        }

        bool autoStartCommand = true;
        public bool AutoStartCommand {
            // The getter is private, so callers can set this flag but not read it.
            private get { return autoStartCommand; }
            set { autoStartCommand = value; }
        }

        public event EventHandler PullToRefresh;
        public ICommand PullToRefreshCommand { get; set; }

        public void StartPullToRefreshCommand() {
            if(PullToRefresh != null) PullToRefresh(this, EventArgs.Empty);
            if(PullToRefreshCommand != null) PullToRefreshCommand.Execute(null);
            Progress = 0;
            Visibility = false;
        }

        #region Progress
        public int Progress {
            get { return progress; }
            // Example: setting 150 stores 100 and starts the refresh, which sets Progress back to
            // 0 before this setter raises its own change, so both notifications see 0. Progress is
            // reported even when the value is unchanged, unlike Visibility.
            set {
                if(value <= 0) {
                    progress = 0;
                }
                else if(value >= 100) {
                    progress = 100;
                    if(AutoStartCommand) StartPullToRefreshCommand();
                }
                else {
                    progress = value;
                }
                OnPropertyChanged("Progress");
            }
        }
        #endregion

        #region Visibility
        public bool Visibility {
            get { return visibility; }
            set {
                if(visibility == value) return;
                visibility = value;
                OnPropertyChanged("Visibility");
            }
        }
        #endregion

        #region BarColor
        public Color BarColor {
            get { return barColor; }
            set {
                barColor = value;
                OnPropertyChanged("BarColor");
            }
        }
        #endregion
    }
}
