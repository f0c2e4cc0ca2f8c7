/*
 * Writes the grid's current rows as CSV. It builds export rows from the data controller's groups
 * or, when nothing is grouped, from its plain rows. It then passes them to a CsvExporter along
 * with the visible columns' captions, a function for the cell text, and the group and total
 * summaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Mobile.DataGrid.Internal;
using DevExpress.XtraExport.Helpers;

namespace DevExpress.Mobile.DataGrid {
    public partial class GridControl {
        /// <summary>
        /// Writes the visible columns' captions, the rows (each group with its header, rows and
        /// group summaries) and the total summaries as CSV.
        /// </summary>
        public void ExportToCsv(TextWriter writer) {
            List<DataRowImplementer> rows = new List<DataRowImplementer>();
            // Group handles are negative: group g gets handle -(g + 1), so the first group is -1.
            // Each child data row is added with its row handle and its index in the source list.
            for(int g = 0; g < dataController.GroupCount; g++) {
                GroupRowImplementer group = new GroupRowImplementer(this, -(g + 1));
                InnerGroupInfo info = dataController.GetGroupInfo(-(g + 1));
                for(int i = info.FirstRowIndex; i < info.FirstRowIndex + info.RowCount; i++)
                    group.AddChild(new DataRowImplementer(this, i, dataController.GetListIndex(i)));
                rows.Add(group);
            }
            // With no groups, every row handle from 0 to RowCount - 1 becomes a flat export row.
            if(dataController.GroupCount == 0) {
                for(int i = 0; i < dataController.RowCount; i++)
                    rows.Add(new DataRowImplementer(this, i, dataController.GetListIndex(i)));
            }
            List<GridColumn> exportColumns = visibleColumns.ToList();
            // The text for cell i is column i's formatted value, read from the source row at the
            // export row's DataSourceRowIndex. The row handle serves as the exporter's key for the
            // row.
            CsvExporter<DataRowImplementer> exporter = new CsvExporter<DataRowImplementer>(writer, exportColumns.Select(c => c.ActualCaption).ToList(),
                (row, i) => Convert.ToString(exportColumns[i].GetFormattedFieldValue(dataController.GetRow(((IRowBase)row).DataSourceRowIndex, null))),
                row => row.RowHandle);
            exporter.Export(rows, CreateSummaryItems(GroupSummaries), CreateSummaryItems(TotalSummaries));
        }
        IList<ISummaryItemEx> CreateSummaryItems(IEnumerable<GridColumnSummary> summaries) {
            // A summary is kept only when columns returns a column for its FieldName, and that
            // column's caption then labels it.
            return summaries.Where(s => columns[s.FieldName] != null).Select(s => (ISummaryItemEx)new SummaryItemExportImplementer(s, columns[s.FieldName].ActualCaption, this)).ToList();
        }
    }
}
