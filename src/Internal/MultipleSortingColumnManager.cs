/*
 * Lets several columns sort at once. Visible, ungrouped columns that have a sort order are ranked
 * by SortIndex, and their comparers are chained with ThenBy in that rank. When a column's order
 * changes, the column is either appended after the highest existing index or dropped from the
 * keys. Other sort indexes are then renumbered, and GroupAndSortData hands the new comparer to the
 * data controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Utils;
namespace DevExpress.Mobile.DataGrid.Internal {
    class MultipleSortingColumnManager : SortingColumnManager {
        public MultipleSortingColumnManager(ISortGroupDataSettings dataController)
            : base(dataController) {
        }
        /// <summary>
        /// Assigns 0, 1, 2 and so on in collection order, not by the current SortIndex, to each
        /// sorted column outside exceptColumns. Hidden and grouped columns are included. For
        /// example, sorted columns A with index 5 and B with index 2, with nothing excepted, become
        /// A 0 and B 1.
        /// </summary>
        void NormalizeSortIndexes(List<GridColumn> exceptColumns) {
            if(Columns == null) return;
            int sortIndex = 0;
            foreach(GridColumn column in Columns) {
                if(column.SortIndex != -1 && column.SortOrder != DevExpress.Data.ColumnSortOrder.None) {
                    if(exceptColumns == null || !exceptColumns.Contains(column)) {
                        column.SetInternalSortSettings(sortIndex, column.SortOrder);
                        sortIndex++;
                    }
                }
            }
        }
        protected override SortDescriptor<IRowData> CreateSortComparer() {
            if(Columns == null) return null;
            // The list is ordered by SortIndex and holds only visible, ungrouped columns.
            List<GridColumn> sortedColumns = SortedColumns(0);
            if(sortedColumns.Count == 0) return null;
            SortDescriptor<IRowData> comparer = sortedColumns[0].SortComparer;
            // For example, columns with indexes 0, 1 and 2 give c0.ThenBy(c1).ThenBy(c2), so c1
            // only breaks ties left by c0.
            for(int i = 1; i < sortedColumns.Count; i++) comparer = comparer.ThenBy(sortedColumns[i].SortComparer);
            return comparer;
        }
        protected override void SortOrderChanged(GridColumn sender, DevExpress.Data.ColumnSortOrder sortOrder) {
            List<GridColumn> sortedColumns = null;
            // The list stays null when there are no columns or the order was cleared. Otherwise it
            // holds the sorted columns, including the sender when it is visible and ungrouped.
            if(Columns != null && sortOrder != DevExpress.Data.ColumnSortOrder.None)
                sortedColumns = SortedColumns(sender.SortIndex);
            if(sortedColumns == null) {
                // A cleared column leaves the keys; the others are renumbered in their sort order.
                sender.SetInternalSortSettings(-1, sortOrder);
                sortedColumns = SortedColumns(-1);
                for(int i = 0; i < sortedColumns.Count; i++) sortedColumns[i].SetInternalSortSettings(i, sortedColumns[i].SortOrder);
            }
            else if(sortedColumns.Count == 0)
                sender.SetInternalSortSettings(0, sortOrder);
            else
                sender.SetInternalSortSettings(sortedColumns[sortedColumns.Count - 1].SortIndex + 1, sortOrder);
            // Columns in the list keep the indexes just set. Only sorted columns outside it, such
            // as hidden or grouped ones, are renumbered from zero.
            NormalizeSortIndexes(sortedColumns);
            GroupAndSortData();
        }
        /// <summary>
        /// Keeps the visible, ungrouped sorted columns as they are, renumbers the rest, and then
        /// pushes the comparers.
        /// </summary>
        protected override void SortIndexChanged(GridColumn sender, int sortIndex) {
            NormalizeSortIndexes(SortedColumns(sortIndex));
            GroupAndSortData();
        }
        /// <summary>
        /// A newly added sorted column first gets the last listed index plus one.
        /// NormalizeSortIndexes(null) then renumbers every sorted column in collection order, so
        /// its final index follows its position in Columns.
        /// </summary>
        protected override void PrepareSorting(GridColumn addedColumn) {
            if(addedColumn != null && addedColumn.SortOrder != DevExpress.Data.ColumnSortOrder.None) {
                List<GridColumn> sortedColumns = SortedColumns(addedColumn.SortIndex);
                if(sortedColumns.Count == 0)
                    addedColumn.SetInternalSortSettings(0, addedColumn.SortOrder);
                else
                    addedColumn.SetInternalSortSettings(sortedColumns[sortedColumns.Count - 1].SortIndex + 1, addedColumn.SortOrder);
            }
            NormalizeSortIndexes(null);
        }
        /// <summary>
        /// Collects visible, ungrouped columns that have an order, placed through AddWithReorder
        /// with COMPARER by SortIndex. Callers treat the last item as the one with the highest
        /// index.
        /// </summary>
        List<GridColumn> SortedColumns(int currentIndex) {
            List<GridColumn> result = new List<GridColumn>();
            foreach(GridColumn column in Columns) {
                if(column.SortOrder != DevExpress.Data.ColumnSortOrder.None && !column.IsGrouped && column.IsVisible)
                    result.AddWithReorder(column, COMPARER);
            }
            return result;
        }
        static readonly BpatInsertionComparer<GridColumn> COMPARER = new ColumnSortIndexsComparer();
        class ColumnSortIndexsComparer : BpatInsertionComparer<GridColumn> {
            public override int Compare(GridColumn column1, GridColumn column2) {
                // Negative when column1 comes first. For example, indexes 2 and 5 give -3.
                return column1.SortIndex - column2.SortIndex;
            }
        }
    }
}
