/*
 * Supplies cell values and total summaries to conditional-format checks, one row at a time. The
 * row is chosen by setting RowHandle. Its row data is fetched from the control on the first
 * GetCellValue and kept until the handle changes.
 */
using DevExpress.Data;
using DevExpress.Mobile.Core.ConditionalFormatting.Native;
using DevExpress.Mobile.DataGrid.Native;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class RowFormatInfoProvider : IFormatInfoProvider {
        static readonly ValueComparer comparer = new ValueComparer();

        readonly GridControl control;
        /// <summary>
        /// Row object passed back to DataController.GetRow on each list-index lookup and replaced
        /// by what that call returns.
        /// </summary>
        IRowData reuseRowData;

        IRowData rowData;
        int rowHandle = -1;

        public RowFormatInfoProvider(GridControl control) {
            this.control = control;
        }

        public ValueComparer ValueComparer {
            get { return comparer; }
        }

        public int RowHandle {
            get { return rowHandle; }
            set {
                if(rowHandle == value)
                    return;
                rowHandle = value;
                rowData = null;
            }
        }

        /// <summary>
        /// Returns null when the control gives no row for the handle. That null is not cached, so
        /// each call tries GetRow again.
        /// </summary>
        public object GetCellValue(string fieldName) {
            if(rowData == null)
                rowData = control.GetRow(rowHandle);
            return rowData != null ? rowData.GetFieldValue(fieldName) : null;
        }
        public object GetCellValueByListIndex(int listIndex, string fieldName) {
            reuseRowData = control.DataController.GetRow(listIndex, reuseRowData);
            return reuseRowData.GetFieldValue(fieldName);
        }

        public object GetTotalSummaryValue(string fieldName, ConditionalFormatSummaryType summaryType) {
            return control.DataController.GetTotalSummaryValue(fieldName, summaryType);
        }
    }
}
