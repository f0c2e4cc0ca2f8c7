using System;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class DisplayTextHelper {
        static readonly DisplayTextHelper instance = new DisplayTextHelper();
        public static DisplayTextHelper Instance { get { return instance; } }
        /// <summary>
        /// A format with braces is composite ("{0:N2}"); any other is the value's own format ("N2").
        /// </summary>
        public string GetDisplayText(string displayFormat, object value) {
            if(value == null)
                return string.Empty;
            if(!string.IsNullOrEmpty(displayFormat) && displayFormat.Contains("{"))
                return string.Format(displayFormat, value);
            IFormattable formattable = value as IFormattable;
            return string.IsNullOrEmpty(displayFormat) || formattable == null ? value.ToString() : formattable.ToString(displayFormat, null);
        }
        public string GetGroupSummaryString(string displayFormat, GridColumnSummary summary, object value, string caption) {
            return GetTotalSummaryString(displayFormat, summary, value);
        }
        /// <summary>
        /// "Type=value": the summary's own format, else the column's (not for a count).
        /// </summary>
        public string GetTotalSummaryString(string displayFormat, GridColumnSummary summary, object value) {
            string format = !string.IsNullOrEmpty(summary.DisplayFormat) ? summary.DisplayFormat : summary.Type == SummaryType.Count ? null : displayFormat;
            return summary.Type + "=" + GetDisplayText(format, value);
        }
    }
}
