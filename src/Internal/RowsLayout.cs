/*
 * Virtualizes the grid's rows. The scroll view feeds its offset and size through SetOffset and
 * SetSize, and each call runs UpdateRows. UpdateRows turns offset.Y and RowHeight into a range of
 * visible indexes and maps each index to a row handle. It then fills pooled RowContainers for data
 * rows and GroupRowViews for group rows, placing each at index × RowHeight. Views left unused are
 * removed from both their pool and Children. When the content height (visible row count ×
 * RowHeight) changes, the layout remeasures, raises ContentSizeUpdated and, if the offset now lies
 * past the end, raises ScrolledTo. HitTest maps a point to a row and column with the same
 * arithmetic, and HeadersContainer does the same for headers.
 */
using System;
using System.Collections.Generic;
using DevExpress.Mobile.DataGrid.Native;
using DevExpress.Mobile.DataGrid.Theme;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public enum GridElementType { ColumnHeader, DataRow, GroupRow, SwipeButton }
    public interface IHitTestAccess {
        GridHitInfo HitTest(Point location);
    }
    public class GridHitInfo {
        /// <summary>
        /// For headers, rowHandle is int.MinValue. cellInfo is null when no column lies under the
        /// point. rowContainer is null for group rows and for data rows that have no container.
        /// </summary>
        public GridHitInfo(View relativeView, Point location, int rowHandle, GridCellInfo cellInfo, RowContainerBase rowContainer, GridElementType gridElementType) {
            RelativeView = relativeView;
            Location = location;
            RowHandle = rowHandle;
            CellInfo = cellInfo;
            RowContainer = rowContainer;
            GridElementType = gridElementType;
        }
        public View RelativeView { get; private set; }
        public Point Location { get; private set; }
        public int RowHandle { get; private set; }
        public GridCellInfo CellInfo { get; private set; }
        public RowContainerBase RowContainer { get; private set; }
        public GridElementType GridElementType { get; private set; }
    }
    public interface IRowsLayout {
        Size ContentSize { get; }
    }
    /// <summary>
    /// The row virtualizer: keeps a row container (or a group row) for each row in view of the scroll view.
    /// </summary>
    public class RowsLayout : Layout<View>, IScrollViewDelegate, IHitTestAccess, IRowsLayout {
        readonly GridControl grid;
        readonly IRowContentProvider rowContentProvider;
        readonly List<RowContainer> rows = new List<RowContainer>();
        readonly List<GroupRowView> groupRows = new List<GroupRowView>();
        /// <summary>
        /// Offset and size come from the scroll view and together define the visible band.
        /// </summary>
        Point offset;
        Size size;
        /// <summary>
        /// The content size last reported; comparing against it detects a change.
        /// </summary>
        Size contentSize;
        /// <summary>
        /// Set while UpdateRows runs, so a nested call returns at once instead of starting a second
        /// pass.
        /// </summary>
        bool updating;
        internal RowsLayout(GridControl grid, IRowContentProvider rowContentProvider) {
            this.grid = grid;
            this.rowContentProvider = rowContentProvider;
        }
        public event EventHandler ContentSizeUpdated;
        public event EventHandler<ScrolledToEventArgs> ScrolledTo;
        /// <summary>
        /// Example: 50 visible rows at RowHeight 40 give a height of 2000. The width is the
        /// viewport's.
        /// </summary>
        public Size ContentSize { get { return new Size(size.Width, grid.DataController.VisibleRowCount * grid.RowHeight); } }
        public void SetOffset(Point offset) {
            this.offset = offset;
            UpdateRows();
        }
        public void SetSize(Size size) {
            this.size = size;
            UpdateRows();
        }
        /// <summary>
        /// Makes new row containers, for new columns.
        /// </summary>
        internal void RecreateRows() {
            // Dropping every container forces new ones whose cells come from the provider's
            // current columns. Group rows are kept.
            RemoveFrom(rows, 0);
            UpdateRows();
        }
        /// <summary>
        /// Shows the rows in view at their places, filled again, reusing the views it has; drops the rest.
        /// </summary>
        internal void UpdateRows() {
            if(updating) return;
            updating = true;
            double rowHeight = grid.RowHeight;
            // Example: offset.Y 90, height 200 and RowHeight 40 give a first index of (int)(90/40)
            // = 2 and a last of min(count, ceil(290/40) = 8) - 1 = 7. With only 5 rows, the last
            // index is 4. A negative offset is clamped to a first index of 0.
            int last = Math.Min(grid.DataController.VisibleRowCount, (int)Math.Ceiling((offset.Y + size.Height) / rowHeight)) - 1;
            int rowCount = 0, groupCount = 0;
            for(int i = Math.Max(0, (int)(offset.Y / rowHeight)); i <= last; i++) {
                int rowHandle = grid.DataController.GetRowHandleByVisibleIndex(i);
                View view;
                if(GridDataController.IsGroupRowHandle(rowHandle)) {
                    // Pools grow only when more views are needed than exist. Views are reused in
                    // order, whatever handle they showed before.
                    if(groupCount == groupRows.Count)
                        Add(groupRows, new GroupRowView(grid));
                    groupRows[groupCount].SetRowHandle(rowHandle);
                    view = groupRows[groupCount++];
                }
                else {
                    if(rowCount == rows.Count)
                        Add(rows, new RowContainer(rowContentProvider, rowHandle, grid));
                    // A reused container is given the new handle and then refills all of its
                    // cells.
                    rows[rowCount].RowHandle = rowHandle;
                    rows[rowCount].UpdateLayout();
                    view = rows[rowCount++];
                }
                // Positioned in content coordinates at the row's index, at full viewport width.
                view.Layout(new Rectangle(0, i * rowHeight, size.Width, rowHeight));
            }
            // Views beyond those used in this pass are removed from both the pool and Children.
            RemoveFrom(rows, rowCount);
            RemoveFrom(groupRows, groupCount);
            updating = false;
            if(contentSize != ContentSize) {
                contentSize = ContentSize;
                InvalidateMeasure();
                if(ContentSizeUpdated != null) ContentSizeUpdated(this, EventArgs.Empty);
                // Fewer rows: the scroll view is asked to come back to the last rows.
                double maxOffsetY = Math.Max(0, contentSize.Height - size.Height);
                // Example: content 2000 high with a viewport of 600 gives a maximum offset of
                // 1400, so an offset of 1800 asks for a scroll to 1400.
                if(offset.Y > maxOffsetY && ScrolledTo != null) ScrolledTo(this, new ScrolledToEventArgs(new Point(offset.X, maxOffsetY)));
            }
        }
        /// <summary>
        /// Keeps a pool and Children in step; every pooled view is also a child.
        /// </summary>
        void Add<T>(List<T> list, T view) where T : View {
            list.Add(view);
            Children.Add(view);
        }
        void RemoveFrom<T>(List<T> list, int count) where T : View {
            // Removes the entries from count to the end. A count equal to list.Count removes
            // nothing.
            for(int i = count; i < list.Count; i++)
                Children.Remove(list[i]);
            list.RemoveRange(count, list.Count - count);
        }
        internal RowContainer FindRow(int rowHandle) {
            // Returns null for a handle that has no container, such as a row out of view.
            return rows.Find(row => row.RowHandle == rowHandle);
        }
        /// <summary>
        /// The row and cell at a point of this layout.
        /// </summary>
        public GridHitInfo HitTest(Point location) {
            // The location is in this layout's content coordinates. Example: y 130 at RowHeight 40
            // is index 3. A negative y floors to a negative index and gives null.
            int visibleIndex = (int)Math.Floor(location.Y / grid.RowHeight);
            if(visibleIndex < 0 || visibleIndex >= grid.DataController.VisibleRowCount)
                return null;
            int rowHandle = grid.DataController.GetRowHandleByVisibleIndex(visibleIndex);
            if(GridDataController.IsGroupRowHandle(rowHandle))
                return new GridHitInfo(this, location, rowHandle, null, null, GridElementType.GroupRow);
            RowContainer row = FindRow(rowHandle);
            double left;
            int cellIndex = ColumnCellsLayout.FindColumn(grid.VisibleColumns, location.X, out left);
            GridCellInfo cellInfo = null;
            if(cellIndex >= 0) {
                GridColumn column = grid.VisibleColumns[cellIndex];
                // The cell rectangle is rebuilt from the column's left edge and the row's index.
                // If no container shows the row, the cell view is null.
                cellInfo = new GridCellInfo(cellIndex, row != null ? row.Cells[cellIndex] : null, column, new Rectangle(left, visibleIndex * grid.RowHeight, column.ActualWidth, grid.RowHeight));
            }
            return new GridHitInfo(this, location, rowHandle, cellInfo, row, GridElementType.DataRow);
        }
        protected override bool ShouldInvalidateOnChildAdded(View child) { return false; }
        protected override bool ShouldInvalidateOnChildRemoved(View child) { return false; }
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) {
            // Reports the full content size, whatever the constraints.
            return new SizeRequest(ContentSize);
        }
        protected override void LayoutChildren(double x, double y, double width, double height) {
            // Each layout pass re-runs virtualization for the current offset and size.
            UpdateRows();
        }
    }
    /// <summary>
    /// A column header: the caption and the sort image, or the column's header template.
    /// </summary>
    public class HeaderView : ContentView {
        readonly LabelControl caption = new LabelControl();
        readonly LabelControl sortImage = new LabelControl();
        readonly View defaultContent;
        public HeaderView() {
            ThemeManager.Theme.HeaderCustomizer.Font.ApplyToLabel(caption);
            ThemeManager.Theme.HeaderCustomizer.Font.ApplyToLabel(sortImage);
            caption.VerticalOptions = sortImage.VerticalOptions = LayoutOptions.Center;
            defaultContent = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { caption, sortImage } };
            Content = defaultContent;
        }
        public void SetCaption(string caption) {
            this.caption.LabelText = caption;
        }
        public void ChangeSortOrderImage(DevExpress.Data.ColumnSortOrder sortOrder) {
            // Ascending and descending each get one character, and any other sort order clears the
            // label.
            sortImage.LabelText = sortOrder == DevExpress.Data.ColumnSortOrder.Ascending ? "\u25B2" : sortOrder == DevExpress.Data.ColumnSortOrder.Descending ? "\u25BC" : string.Empty;
        }
        public void SetTemplate(DataTemplate template) {
            // A null template restores the default content, which still holds the caption set
            // earlier.
            Content = template != null ? (View)template.CreateContent() : defaultContent;
        }
    }
    /// <summary>
    /// The column headers; a point hits the column under it.
    /// </summary>
    public class HeadersContainer : ColumnCellsLayout, IHitTestAccess {
        internal HeadersContainer(GridControl grid)
            : base(grid, ThemeManager.Theme.HeaderCustomizer) {
        }
        GridHitInfo IHitTestAccess.HitTest(Point location) {
            double left;
            int index = FindColumn(Grid.VisibleColumns, location.X, out left);
            // The index is also checked against Children.Count, so a column with no header view
            // yields null.
            if(index < 0 || index >= Children.Count)
                return null;
            GridColumn column = Grid.VisibleColumns[index];
            // int.MinValue stands for "no row", and the cell's rectangle spans the header's full
            // height.
            return new GridHitInfo(this, location, int.MinValue, new GridCellInfo(index, Children[index], column, new Rectangle(left, 0, column.ActualWidth, Height)), null, GridElementType.ColumnHeader);
        }
    }
    public class SwipeButtonInfo {
        public string Caption { get; set; }
        /// <summary>
        /// Defaults used when a button does not set its own width or colours.
        /// </summary>
        public double Width { get; set; } = 80;
        public Color TextColor { get; set; } = Color.White;
        public Color BackgroundColor { get; set; } = Color.Red;
    }
    public interface ISegmentedControlNativeCallback {
        void NotifyButtonCollectionChanged();
        void NotifyButtonPropertyChanged(SegmentedButton button, int index);
    }
}
namespace DevExpress.Mobile.DataGrid.Internal {
    public interface ILayoutCalculatorItem {
        double MinWidth { get; }
        double ActualWidth { get; set; }
        double Width { get; set; }
    }
}
