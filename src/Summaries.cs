using System;
using System.Threading.Tasks;

namespace DevExpress.Mobile.DataGrid {
    public enum CustomSummaryProcess { Start, Calculate, Finalize }
    /// <summary>
    /// A summary of one field over the rows the data controller binds it to (all filtered rows, or a group's).
    /// </summary>
    public class GridColumnSummary : NotificationObject {
        Func<object> calculation;
        public string FieldName { get; set; }
        public SummaryType Type { get; set; }
        public string DisplayFormat { get; set; }
        public object SummaryValue { get { return calculation == null ? null : calculation(); } }
        public Task<object> GetSummaryValueAsync() { return Task.Run(() => SummaryValue); }
        internal void SetCalculation(Func<object> calculation) {
            this.calculation = calculation;
            OnPropertyChanged("SummaryValue");
        }
    }
}
