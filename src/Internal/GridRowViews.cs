/*
 * Builds the row-level pieces of the grid: a layout that places one view per visible column (used
 * for headers), cell providers for data rows and for the filter row, and a group row view. Every
 * piece reads widths from the grid's VisibleColumns in order, left to right. Because of this,
 * FindColumn, the layouts and the providers all agree on where each column starts. Providers keep
 * the rows that register with them and notify them when the columns change. A data cell is filled
 * in a fixed order: the raw value, then text formatting, then theme colours, then conditional
 * formatting, which can override the earlier steps.
 */
using System.Collections.Generic;
using DevExpress.Mobile.DataGrid.Localization;
using DevExpress.Mobile.DataGrid.Native;
using DevExpress.Mobile.DataGrid.Theme;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    /// <summary>
    /// One view per visible column, side by side at the columns' widths, a row high: the headers and
    /// the total summaries.
    /// </summary>
    public class ColumnCellsLayout : Layout<View> {
        /// <summary>
        /// Supplies two colours: the border colour becomes this layout's own background, and the
        /// background colour is given to every child as it is added.
        /// </summary>
        readonly CellCustomizer customizer;
        internal ColumnCellsLayout(GridControl grid, CellCustomizer customizer) {
            Grid = grid;
            this.customizer = customizer;
            BackgroundColor = customizer.BorderColor;
        }
        protected GridControl Grid { get; private set; }
        /// <summary>
        /// The index of the column at x (-1 if none) and the column's left edge.
        /// </summary>
        internal static int FindColumn(IReadOnlyList<GridColumn> columns, double x, out double left) {
            // Walks the columns left to right, summing ActualWidth. Example: widths 100 and 50
            // with x = 120 fail column 0 (120 >= 100), so left becomes 100, and column 1 matches
            // (120 < 150), returning 1 with left = 100. An x past the total width, or a negative
            // x, returns -1. A zero-width column never matches.
            left = 0;
            for(int i = 0; i < columns.Count; i++) {
                if(x >= left && x < left + columns[i].ActualWidth)
                    return i;
                left += columns[i].ActualWidth;
            }
            return -1;
        }
        protected override void OnChildAdded(Element child) {
            base.OnChildAdded(child);
            ((View)child).BackgroundColor = customizer.BackgroundColor;
        }
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) {
            // An unbounded width is reported as 0. The height is always the grid's RowHeight,
            // whatever heightConstraint is.
            return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 0 : widthConstraint, Grid.RowHeight));
        }
        protected override void LayoutChildren(double x, double y, double width, double height) {
            // The loop stops at the shorter of the two counts, so surplus children or surplus
            // columns are not placed. The isLast flag is judged against Children.Count.
            for(int i = 0; i < Children.Count && i < Grid.VisibleColumns.Count; i++) {
                double cellWidth = Grid.VisibleColumns[i].ActualWidth;
                customizer.LocateCellViewInRow(Children[i], new Rectangle(x, y, cellWidth, height), i == 0, i == Children.Count - 1, false, false);
                x += cellWidth;
            }
        }
    }
    /// <summary>
    /// Cells of a row, one per visible column at its width; tells its rows when the columns change.
    /// </summary>
    abstract class ColumnsRowContentProvider : IRowContentProvider {
        /// <summary>
        /// Registration only appends, so a delegate registered twice is notified twice.
        /// </summary>
        readonly List<IRowContentProviderDelegate> delegates = new List<IRowContentProviderDelegate>();
        protected ColumnsRowContentProvider(GridControl grid) {
            Grid = grid;
        }
        protected GridControl Grid { get; private set; }
        /// <summary>
        /// Read live from VisibleColumns, so a row that recreates its cells after a column change
        /// gets the new count.
        /// </summary>
        public int CellsCount { get { return Grid.VisibleColumns.Count; } }
        public void RegisterDelegate(IRowContentProviderDelegate rowDelegate) {
            delegates.Add(rowDelegate);
        }
        /// <summary>
        /// The base height is the same for every row handle.
        /// </summary>
        public virtual double GetRowHeight(int rowHandle) {
            return Grid.RowHeight;
        }
        /// <summary>
        /// cellIndex must be a valid index into VisibleColumns.
        /// </summary>
        public double GetCellWidth(int cellIndex) {
            return Grid.VisibleColumns[cellIndex].ActualWidth;
        }
        public abstract BaseCellView CreateView(int cellIndex);
        /// <summary>
        /// The base does nothing, so cells made by a provider that does not override it keep
        /// whatever their views show.
        /// </summary>
        public virtual void UpdateCellView(BaseCellView cellView, int rowHandle, int cellIndex) { }
        internal void RaiseContentInvalidated() {
            // Every registered row is told to drop both kinds of cache.
            foreach(IRowContentProviderDelegate item in delegates)
                item.ContentInvalidated(true, true);
        }
        internal void RaiseContentArranged() {
            foreach(IRowContentProviderDelegate item in delegates)
                item.ContentArranged();
        }
    }
    /// <summary>
    /// A data row's cells: the column's display cell showing the row's value, formatted for text-like
    /// cells, then conditionally formatted.
    /// </summary>
    class DataRowContentProvider : ColumnsRowContentProvider {
        /// <summary>
        /// Holds the row data from the last fetch; it is passed back to GetRowByHandle on the next
        /// update.
        /// </summary>
        IRowData row;
        public DataRowContentProvider(GridControl grid)
            : base(grid) {
        }
        public override BaseCellView CreateView(int cellIndex) {
            return new CellView { Editor = ColumnCellFactory.Create(Grid.VisibleColumns[cellIndex]) };
        }
        public override void UpdateCellView(BaseCellView cellView, int rowHandle, int cellIndex) {
            CellView cell = (CellView)cellView;
            GridColumn column = Grid.VisibleColumns[cellIndex];
            row = Grid.DataController.GetRowByHandle(rowHandle, row);
            object value = row.GetFieldValue(column.FieldName);
            // Only text, number and date columns are run through DisplayFormat and the text
            // helper. Other column kinds get the raw field value.
            if(column is TextColumn || column is NumberColumn || column is DateColumn)
                value = CustomizeCellTextHelper.Format(value, column.DisplayFormat, rowHandle, column.FieldName, Grid);
            // Theme colours and font are reset on each update because row containers are reused
            // for other row handles. Without the reset, a previous row's selection or conditional
            // colours would remain.
            cell.BackgroundColor = ThemeManager.Theme.CellCustomizer.BackgroundColor;
            cell.Editor.FontColor = ThemeManager.Theme.CellCustomizer.Font.Color;
            cell.CellData = new CellData(new CellIndex(rowHandle, column.FieldName), value);
            Label label = cell.Editor.Editor as Label;
            if(label != null)
                label.FontAttributes = ThemeManager.Theme.CellCustomizer.Font.Attributes;
            // Runs last, after the cell data and theme defaults are set, so its formatting wins
            // over them.
            Grid.formattingEngine.ApplyConditionalFormatting(cell);
        }
    }
    /// <summary>
    /// The filter row's cells: each column's filter editor; the row is 0 high while the grid hides it.
    /// </summary>
    class AutoFilterRowContentProvider : ColumnsRowContentProvider {
        public AutoFilterRowContentProvider(GridControl grid)
            : base(grid) {
        }
        public override double GetRowHeight(int rowHandle) {
            // While the filter panel is hidden, the filter row has height 0.
            return Grid.IsAutoFilterPanelVisible ? Grid.RowHeight : 0;
        }
        public override BaseCellView CreateView(int cellIndex) {
            return new EditCellView { Editor = ColumnAutoFilterEditorFactory.Create(Grid.VisibleColumns[cellIndex]), BackgroundColor = ThemeManager.Theme.AutoFilterPanelCustomizer.BackgroundColor };
        }
    }
    /// <summary>
    /// A group row: "Caption: value" of the group, then its summary text.
    /// </summary>
    class GroupRowView : ContentView {
        readonly GridControl grid;
        readonly LabelControl caption = new LabelControl();
        readonly LabelControl summary = new LabelControl();
        /// <summary>
        /// The last group bound to this view; it is compared by GroupInfo reference to skip
        /// rebuilding.
        /// </summary>
        GroupData groupData;
        public GroupRowView(GridControl grid) {
            this.grid = grid;
            CellCustomizer customizer = ThemeManager.Theme.GroupRowCustomizer;
            BackgroundColor = customizer.BackgroundColor;
            customizer.Font.ApplyToLabel(caption);
            customizer.Font.ApplyToLabel(summary);
            caption.VerticalOptions = summary.VerticalOptions = LayoutOptions.Center;
            // The summary label is bound to SummaryText of the BindingContext, which SetRowHandle
            // sets to the current GroupData.
            summary.SetBinding(Label.TextProperty, "SummaryText");
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(5, 0), Children = { caption, summary } };
        }
        public void SetRowHandle(int rowHandle) {
            IGroupInfo groupInfo = grid.GetGroupInfo(rowHandle);
            // The same GroupInfo means the caption and summary are already right, so nothing is
            // rebuilt.
            if(groupData != null && groupData.GroupInfo == groupInfo)
                return;
            groupData = new GroupData(groupInfo, grid.Columns, grid.VisibleColumns);
            GridColumn column = groupData.Column;
            // With the format "{0}: {1}", a column captioned City and a group value displayed as
            // Paris give "City: Paris".
            caption.LabelText = string.Format(GridLocalizer.GetString(GridStringId.GroupCaptionDisplayFormat), column.ActualCaption, DisplayTextHelper.Instance.GetDisplayText(column.DisplayFormat, groupData.Value));
            BindingContext = groupData;
            // Called after BindingContext is set, so the summary text is produced on the GroupData
            // the label is already bound to.
            groupData.GenerateGroupSummaryText();
        }
    }
    /// <summary>
    /// The rows' scroll view; the grid passes its offset and size on to the scroll content.
    /// </summary>
    class GridScrollView : ScrollView, IScrollAccess {
    }
}
