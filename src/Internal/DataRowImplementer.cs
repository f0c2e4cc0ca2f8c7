using DevExpress.XtraExport.Helpers;

namespace DevExpress.Mobile.DataGrid.Internal {
    /// <summary>
    /// Export view of a data row: the grid, the row's handle and its index in the source list.
    /// </summary>
    public class DataRowImplementer : IRowBase {
        protected readonly GridControl grid;
        protected readonly int rowCore;
        readonly int dataSourceRowIndex;
        public DataRowImplementer(GridControl grid, int handle, int dataSourceRowIndex) {
            this.grid = grid;
            this.rowCore = handle;
            this.dataSourceRowIndex = dataSourceRowIndex;
        }
        public int RowHandle { get { return rowCore; } }
        public virtual int GetRowLevel() { return grid.DataController.GroupBy != null ? 1 : 0; }
        public virtual bool IsGroupRow { get { return false; } }
        FormatSettings IRowBase.FormatSettings { get { return null; } }
        int IRowBase.DataSourceRowIndex { get { return dataSourceRowIndex; } }
    }
}
