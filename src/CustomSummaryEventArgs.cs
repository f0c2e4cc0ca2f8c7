/*
 * Carries the data for one step of a custom summary calculation: the field and value being
 * aggregated, the row they came from, and a writable TotalValue with a TotalValueReady flag for
 * the handler to report its result. Whether the summary is a group or a total summary depends only
 * on whether GroupInfo is set.
 */
using System;
using DevExpress.Mobile.Core;
using DevExpress.Mobile.DataGrid.Internal;

namespace DevExpress.Mobile.DataGrid {
    public class CustomSummaryEventArgs : EventArgs {
        public string FieldName {
            get; internal set;
        }
        public object FieldValue {
            get; internal set;
        }
        public object TotalValue {
            get; set;
        }
        public IRowData Row {
            get; internal set;
        }

        public bool IsGroupSummary {
            get {
                return GroupInfo != null;
            }
        }
        public bool IsTotalSummary {
            get {
                return !IsGroupSummary;
            }
        }
        public bool TotalValueReady {
            get; set;
        }
        public CustomSummaryProcess SummaryProcess {
            get; internal set;
        }
        internal InnerGroupInfo GroupInfo {
            get; set;
        }
        /// <summary>
        /// Without a group this returns int.MinValue; otherwise the handle is the first row index
        /// of the group.
        /// </summary>
        public int GroupRowHandle {
            get {
                if (GroupInfo == null) return int.MinValue;
                return GroupInfo.FirstRowIndex;
            }
        }
        /// <summary>
        /// Returns null when no row is attached rather than calling into a missing row.
        /// </summary>
        public object GetValue(string fieldName) {
            if (Row == null) return null;
            return Row.GetFieldValue(fieldName);
        }
    }
}
