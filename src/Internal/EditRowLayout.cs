/*
 * Shows one edit row over the grid's rows. EditRowLayout holds at most one EditRowContainer,
 * places it at the stored row offset and height, and takes input only while it holds one.
 * EditRowContentProvider supplies that row's cells with one editor per column. Each editor is
 * either bound to the edit values by the column's binding path or, for a read-only column, given
 * the formatted value as its cell data.
 */
using System.Collections.Generic;
using DevExpress.Mobile.Core;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    /// <summary>
    /// Lies over the rows and shows the edit row, when there is one, in the edited row's place.
    /// </summary>
    public class EditRowLayout : Layout<View> {
        double rowY;
        double rowHeight;
        /// <summary>
        /// Input passes through to the rows beneath while no edit row is shown.
        /// </summary>
        public EditRowLayout() {
            InputTransparent = true;
        }
        public EditRowContainer EditRow { get; private set; }
        public void Show(EditRowContainer editRow, double y, double height) {
            // Any previous edit row is removed first, so there is never more than one child.
            Hide();
            EditRow = editRow;
            rowY = y;
            rowHeight = height;
            InputTransparent = false;
            Children.Add(editRow);
        }
        public void Hide() {
            if(EditRow != null)
                Children.Remove(EditRow);
            EditRow = null;
            InputTransparent = true;
        }
        protected override void LayoutChildren(double x, double y, double width, double height) {
            if(EditRow != null)
                EditRow.Layout(new Rectangle(x, y + rowY, width, rowHeight));
        }
    }
    /// <summary>
    /// The edit row's cells: an editor per column bound to the edit values; a read-only column
    /// gets its display cell showing the value.
    /// </summary>
    class EditRowContentProvider : IRowContentProvider {
        readonly IReadOnlyList<GridColumn> columns;
        readonly EditValuesContainer values;
        readonly int rowHandle;
        readonly double rowHeight;
        readonly ICustomCellTextProvider textProvider;
        public EditRowContentProvider(IReadOnlyList<GridColumn> columns, EditValuesContainer values, int rowHandle, double rowHeight, ICustomCellTextProvider textProvider) {
            this.columns = columns;
            this.values = values;
            this.rowHandle = rowHandle;
            this.rowHeight = rowHeight;
            this.textProvider = textProvider;
        }
        public int CellsCount { get { return columns.Count; } }
        /// <summary>
        /// No delegate is kept and UpdateCellView does nothing, so cells are never refreshed after
        /// they are created.
        /// </summary>
        public void RegisterDelegate(IRowContentProviderDelegate rowDelegate) { }
        public double GetRowHeight(int rowHandle) { return rowHeight; }
        public double GetCellWidth(int cellIndex) { return columns[cellIndex].ActualWidth; }
        public BaseCellView CreateView(int cellIndex) {
            GridColumn column = columns[cellIndex];
            var cell = new EditCellView() { Editor = ColumnEditorFactory.Create(column) };
            if(column.ActualIsReadOnly) {
                // The lookup key is the FieldName passed through
                // ObservableDictionaryMaskingDot.MaskDotInKey, not the raw field name.
                object value = values.Values[ObservableDictionaryMaskingDot<object>.MaskDotInKey(column.FieldName)];
                value = CustomizeCellTextHelper.Format(value, column.DisplayFormat, rowHandle, column.FieldName, textProvider);
                cell.CellData = new CellData(new CellIndex(rowHandle, column.FieldName), value);
            }
            else
                ((IBindableEditValue)cell.Editor).CreateEditValueBinding(EditValuesContainer.GetBindingPath(column.FieldName), values);
            return cell;
        }
        public void UpdateCellView(BaseCellView cellView, int rowHandle, int cellIndex) { }
    }
}
