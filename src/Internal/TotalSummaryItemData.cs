using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Mobile.DataGrid.Native;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    /// <summary>
    /// Exposes a total summary's formatted text for binding. The text is recomputed asynchronously
    /// each time the summary reports a new SummaryValue. A version counter lets only the latest
    /// calculation set the text, and UnsubscribeEvents stops further updates.
    /// </summary>
    public class TotalSummaryItemData : NotificationObject {
        /// <summary>
        /// A single space is shown until the first result arrives.
        /// </summary>
        string summaryText = " ";
        int version = 0;
        bool disconnected = false;
        public string SummaryText {
            get {
                return summaryText;
            }
            set {
                if(summaryText != value) {
                    summaryText = value;
                    OnPropertyChanged("SummaryText");
                }
            }
        }
        GridColumnSummary Summary { get; set; }
        string DisplayFormat { get; set; }
        public TotalSummaryItemData(GridColumnSummary summary, string displayFormat) {
            Summary = summary;
            DisplayFormat = displayFormat;
            Summary.PropertyChanged += OnSummaryPropertyChanged;
            CalculateSummary();
        }
        internal void UnsubscribeEvents() {
            Summary.PropertyChanged -= OnSummaryPropertyChanged;
            disconnected = true;
        }
        void OnSummaryPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName == "SummaryValue")
                CalculateSummary();
        }
        async void CalculateSummary() {
            // Each call takes a new version. For example, if calls 1 and 2 overlap and call 1
            // finishes last, its localVersion of 1 is below 2 and its result is dropped.
            int localVersion = Interlocked.Increment(ref version);
            if(disconnected) return;

            object summaryResult = null;
            try {
                summaryResult = await Summary.GetSummaryValueAsync();
            }
            catch(TaskCanceledException) {
                return;
            }
            catch {
                // A failed calculation leaves the previous text.
                return;
            }

            // A result that arrives after UnsubscribeEvents is discarded.
            if(disconnected) return;

            if(localVersion < version) return;

            // The text, and with it the PropertyChanged notification, is set through the
            // dispatcher queue.
            ActionDispatcher.BackgroudDispatcher.Equeue(() => {
                // A null result (no values) shows the summary's name with an empty value.
                SummaryText = DisplayTextHelper.Instance.GetTotalSummaryString(DisplayFormat, Summary, summaryResult);
            });
        }
    }
}
