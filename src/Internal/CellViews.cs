/*
 * Defines the views a grid cell is built from. CellIndex names a cell by row handle and field
 * name, and CellData pairs that index with a value; both are set only through their constructors.
 * CellView shows an editor's view and copies CellData.Value into it once both Editor and CellData
 * are set.
 */
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class BaseCellView : ContentView {
        /// <summary>
        /// Empty here; a derived view can override it to drop its own subscriptions.
        /// </summary>
        public virtual void UnsubscribeEvents() {
        }
    }
    public class SimplyCellView : ContentView {
    }
    public class CellIndex {
        public CellIndex(int rowHandle, string fieldName) {
            RowHandle = rowHandle;
            FieldName = fieldName;
        }
        public int RowHandle { get; private set; }
        public string FieldName { get; private set; }
    }
    public class CellData {
        public CellData(CellIndex index, object value) {
            Index = index;
            Value = value;
        }
        public CellIndex Index { get; private set; }
        public object Value { get; private set; }
    }
    /// <summary>
    /// A cell that shows its editor's view; CellData is the value it shows and where it comes from.
    /// It lets touches through to its row, unless it is an EditCellView.
    /// </summary>
    public class CellView : BaseCellView {
        IBaseEdit editor;
        CellData cellData;
        public CellView() {
            InputTransparent = true;
        }
        public IBaseEdit Editor {
            get { return editor; }
            set {
                editor = value;
                // A null editor empties Content; a non-null one gets the current CellData value at
                // once.
                Content = editor != null ? editor.Editor : null;
                UpdateInternalControlContent();
            }
        }
        public CellData CellData {
            get { return cellData; }
            set {
                cellData = value;
                UpdateInternalControlContent();
            }
        }
        protected virtual void UpdateInternalControlContent() {
            // Runs only when both are set, so Editor and CellData may be assigned in either order;
            // a null CellData leaves the editor's value unchanged.
            if(CellData != null && Editor != null)
                Editor.EditValue = CellData.Value;
        }
    }
}
