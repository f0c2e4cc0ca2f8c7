/*
 * Defines the contract between a row and the provider of its cells, and a base row layout built on
 * it. RecreateLayout drops the old cells and asks GetCellView for one per index. UpdateLayout then
 * fills each cell through UpdateCellData, and ArrangeChildren places them left to right at the
 * provider's widths. Cell index i always sits at list position i, and a null cell is kept as a
 * placeholder. Every step skips null cells but still advances by their width, so later cells keep
 * their column positions. RowContainer binds the cells to one row handle and highlights the
 * selected row.
 */
using System.Collections.Generic;
using DevExpress.Mobile.DataGrid.Theme;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    /// <summary>
    /// The callbacks a row receives from its content provider. ColumnsRowContentProvider calls
    /// ContentInvalidated with both flags true, and calls ContentArranged.
    /// </summary>
    public interface IRowContentProviderDelegate {
        void ContentInvalidated(bool hardDropCaches, bool softDropCaches);
        void ContentArranged();
        void ContentUpdated();
    }
    /// <summary>
    /// Gives a row its cells: how many, how wide, how high, and a view for each.
    /// </summary>
    public interface IRowContentProvider {
        int CellsCount { get; }
        void RegisterDelegate(IRowContentProviderDelegate rowDelegate);
        double GetRowHeight(int rowHandle);
        double GetCellWidth(int cellIndex);
        BaseCellView CreateView(int cellIndex);
        void UpdateCellView(BaseCellView cellView, int rowHandle, int cellIndex);
    }
    public interface ISelectedRowHandleProvider {
        int SelectedRowHandle { get; }
    }
    /// <summary>
    /// A row of cells laid out side by side, one per cell index of its content provider.
    /// </summary>
    public abstract class RowContainerBase : Layout<View> {
        /// <summary>
        /// Position i holds the view for cell index i and may be null when GetCellView returned
        /// null.
        /// </summary>
        readonly List<BaseCellView> cells = new List<BaseCellView>();
        protected RowContainerBase(IRowContentProvider rowContentProvider) {
            RowContentProvider = rowContentProvider;
        }
        protected IRowContentProvider RowContentProvider { get; private set; }
        protected ThemeBase CurrentTheme { get { return ThemeManager.Theme; } }
        protected internal List<BaseCellView> Cells { get { return cells; } }
        protected virtual int ViewsCount { get { return RowContentProvider.CellsCount; } }
        protected abstract BaseCellView GetCellView(int cellIndex);
        protected virtual void UpdateCellData(BaseCellView cellView, int cellIndex) { }
        protected virtual Size GetCellSize(int cellIndex) {
            // The height is asked for row handle 0, so every cell gets the same height whatever
            // row the container shows.
            return new Size(RowContentProvider.GetCellWidth(cellIndex), RowContentProvider.GetRowHeight(0));
        }
        protected abstract void CustomizeAndLocateItem(View item, Rectangle itemRect, bool isFirst, bool isLast, bool isLeftFixedColumnBorder, bool isRightFixedColumnBorder);
        internal virtual void UpdateTheme() { }
        /// <summary>
        /// Drops the cells and makes new ones for the provider's cell count, then fills and arranges them.
        /// </summary>
        protected void RecreateLayout() {
            // Old cells are unsubscribed and removed before the list is cleared, because after
            // Clear nothing here reaches them any more.
            UnsubscribeCellsEvents();
            foreach(BaseCellView cell in cells) {
                if(cell != null)
                    RemoveChildFromContent(cell);
            }
            cells.Clear();
            for(int i = 0; i < ViewsCount; i++) {
                // A null result is still added, so list positions keep matching cell indexes.
                BaseCellView cell = GetCellView(i);
                cells.Add(cell);
                if(cell != null)
                    AddChildToContent(cell);
            }
            // New cells are filled and placed at once, not left for the next layout pass.
            UpdateLayout();
        }
        /// <summary>
        /// Puts the cells side by side at their widths; a cell that starts past the row's width is hidden.
        /// </summary>
        protected void ArrangeChildren() {
            double x = 0;
            // Example: widths 100, 100 and 100 with Width 150. Cell 0 at x = 0 and cell 1 at x =
            // 100 are placed, the second only partly inside. Cell 2 at x = 200 is hidden. While
            // Width is 0 or less, every cell is placed.
            for(int i = 0; i < cells.Count; i++) {
                Size size = GetCellSize(i);
                BaseCellView cell = cells[i];
                if(cell != null && Width > 0 && x >= Width) {
                    if(cell.IsVisible)
                        HideScrollCell(cell);
                }
                else if(cell != null) {
                    // A cell hidden by an earlier pass is shown again before it is placed.
                    if(!cell.IsVisible)
                        AddScrollCellToContent(cell);
                    CustomizeAndLocateItem(cell, new Rectangle(x, 0, size.Width, size.Height), i == 0, i == cells.Count - 1, false, false);
                }
                // x advances for hidden and null cells too, so the positions stay column-aligned.
                x += size.Width;
            }
            // Hook for derived rows, called once all cells are placed.
            ArrangeFinished();
        }
        /// <summary>
        /// Fills the cells again, then arranges them.
        /// </summary>
        protected internal void UpdateLayout() {
            for(int i = 0; i < cells.Count; i++) {
                // Only filled here; placement happens afterwards in ArrangeChildren.
                if(cells[i] != null)
                    UpdateCellData(cells[i], i);
            }
            ArrangeChildren();
        }
        protected virtual void AddChildToContent(View item) { Children.Add(item); }
        protected virtual void RemoveChildFromContent(View item) { Children.Remove(item); }
        /// <summary>
        /// Hiding toggles IsVisible and keeps the cell in Children, so it can be shown again
        /// without being recreated.
        /// </summary>
        protected virtual void AddScrollCellToContent(BaseCellView cell) { cell.IsVisible = true; }
        protected virtual void HideScrollCell(BaseCellView cell) { cell.IsVisible = false; }
        protected virtual void ArrangeFinished() { }
        protected virtual void UnsubscribeCellsEvents() {
            foreach(BaseCellView cell in cells) {
                if(cell != null)
                    cell.UnsubscribeEvents();
            }
        }
        /// <summary>
        /// Adding or removing a cell does not trigger a remeasure, because the row places its cells
        /// itself.
        /// </summary>
        protected override bool ShouldInvalidateOnChildAdded(View child) { return false; }
        protected override bool ShouldInvalidateOnChildRemoved(View child) { return false; }
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) {
            // An unbounded width is reported as 0, and the height is the provider's height for row
            // handle 0.
            return new SizeRequest(new Size(double.IsInfinity(widthConstraint) ? 0 : widthConstraint, RowContentProvider.GetRowHeight(0)));
        }
        protected override void LayoutChildren(double x, double y, double width, double height) {
            // A layout pass only re-places the cells and does not refill them.
            ArrangeChildren();
        }
    }
    /// <summary>
    /// A data row: its cells show the values of the row with RowHandle; the selected row is highlighted.
    /// </summary>
    public class RowContainer : RowContainerBase {
        /// <summary>
        /// May be null, in which case no row is highlighted.
        /// </summary>
        readonly ISelectedRowHandleProvider selectedRowHandleProvider;
        public RowContainer(IRowContentProvider rowContentProvider, int rowHandle, ISelectedRowHandleProvider selectedRowHandleProvider)
            : base(rowContentProvider) {
            RowHandle = rowHandle;
            this.selectedRowHandleProvider = selectedRowHandleProvider;
            BackgroundColor = CurrentTheme.CellCustomizer.BorderColor;
            // RowHandle is set before this call because UpdateCellData, reached through
            // RecreateLayout and UpdateLayout, reads it.
            RecreateLayout();
        }
        public int RowHandle { get; set; }
        protected override BaseCellView GetCellView(int cellIndex) {
            return RowContentProvider.CreateView(cellIndex);
        }
        protected override void UpdateCellData(BaseCellView cellView, int cellIndex) {
            RowContentProvider.UpdateCellView(cellView, RowHandle, cellIndex);
        }
        protected override void CustomizeAndLocateItem(View item, Rectangle itemRect, bool isFirst, bool isLast, bool isLeftFixedColumnBorder, bool isRightFixedColumnBorder) {
            // Applied after UpdateCellView has set the theme background. A row that is not
            // selected keeps the colour the provider gave it.
            if(selectedRowHandleProvider != null && selectedRowHandleProvider.SelectedRowHandle == RowHandle)
                item.BackgroundColor = CurrentTheme.CellCustomizer.SelectionColor;
            CurrentTheme.CellCustomizer.LocateCellViewInRow(item, itemRect, isFirst, isLast, isLeftFixedColumnBorder, isRightFixedColumnBorder);
        }
    }
}
