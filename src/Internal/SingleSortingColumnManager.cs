/*
 * Reduces sorting to one column. Whenever sorting changes, the chosen column gets SortIndex 0, and
 * every other column gets index -1 with no order. The comparer handed to the data controller is
 * the SortComparer of the first ungrouped column that has an order.
 */
using DevExpress.Utils;
namespace DevExpress.Mobile.DataGrid.Internal {
    class SingleSortingColumnManager : SortingColumnManager {
        public SingleSortingColumnManager(ISortGroupDataSettings dataController)
            : base(dataController) {
        }
        GridColumn FindSortedColumn() {
            if(Columns == null) return null;
            GridColumn sortedColumn = null;
            foreach(GridColumn column in Columns) {
                if(column.SortIndex != -1 && column.SortOrder != DevExpress.Data.ColumnSortOrder.None) {
                    // Because of "<=", the last column in collection order with the lowest index
                    // wins. For example, A and B both at index 0 give B.
                    if(sortedColumn == null || column.SortIndex <= sortedColumn.SortIndex) sortedColumn = column;
                }
            }
            return sortedColumn;
        }
        void UpdateSortSettings(GridColumn sortedColumn) {
            if(Columns == null) return;
            // The flag keeps these writes from re-entering this method, and from running grouping
            // and sorting in the middle of the batch.
            if(!IsProcessing) {
                IsProcessing = true;
                foreach(GridColumn column in Columns) {
                    if(column != sortedColumn) {
                        column.SortIndex = -1;
                        column.SortOrder = DevExpress.Data.ColumnSortOrder.None;
                    }
                    else column.SortIndex = 0;
                }
                IsProcessing = false;
            }
        }
        protected override SortDescriptor<IRowData> CreateSortComparer() {
            if(Columns != null) {
                foreach(GridColumn column in Columns) {
                    // Grouped columns are skipped.
                    if(column.SortOrder != DevExpress.Data.ColumnSortOrder.None && !column.IsGrouped)
                        return column.SortComparer;
                }
            }
            return null;
        }
        protected override void SortOrderChanged(GridColumn sender, DevExpress.Data.ColumnSortOrder sortOrder) {            
            // The changed column becomes the only candidate, even when its order was just cleared.
            // In that case no column is left with an order.
            UpdateSortSettings(sender);
            GroupAndSortData();
        }
        protected override void SortIndexChanged(GridColumn sender, int sortIndex) {
            UpdateSortSettings(FindSortedColumn());
            GroupAndSortData();
        }       
        protected override void PrepareSorting(GridColumn addedColumn) {
            if(addedColumn != null && addedColumn.SortOrder != DevExpress.Data.ColumnSortOrder.None)
                UpdateSortSettings(addedColumn);
            else
                UpdateSortSettings(FindSortedColumn());
        }
    }
}
