/*
 * Holds what the grid knows about one cell: a numeric handle, the view that shows it, its column
 * and a rectangle for its position. The handle and view can be reassigned after construction,
 * while the column and rectangle stay fixed.
 */
namespace DevExpress.Mobile.DataGrid.Internal {
    public class GridCellInfo {
        int cellHandle;
        Xamarin.Forms.View cellView;
        GridColumn column;
        Xamarin.Forms.Rectangle realCellPosition;
        public int CellHandle {
            get { return cellHandle; }
            set { cellHandle = value; }
        }
        public Xamarin.Forms.View CellView {
            get { return cellView; }
            set { cellView = value; }
        }
        public GridColumn Column { get { return column; } }
        public Xamarin.Forms.Rectangle RealCellPosition { get { return realCellPosition; } }

        /// <summary>
        /// Stores the four values as given, with no checks, so a null view or column is accepted.
        /// </summary>
        public GridCellInfo(int cellHandle, Xamarin.Forms.View cellView, GridColumn column, Xamarin.Forms.Rectangle realCellPosition) {
            this.cellHandle = cellHandle;
            this.cellView = cellView;
            this.column = column;
            this.realCellPosition = realCellPosition;
        }
    }
}
