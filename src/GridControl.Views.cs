/*
 * Builds and maintains the grid's visual tree: a four-row Grid holding the headers, the filter
 * row, a scroll view over the rows and the total summary row. The scroll view shares its cell with
 * the pull-to-refresh view. Changes to data, format conditions, total summaries and column widths
 * are wired to the refresh methods. When the visible columns change, the headers, summary cells
 * and rows are rebuilt. Column widths are recalculated from the grid's width on every size
 * allocation and on every rearrangement.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mobile.Core;
using DevExpress.Mobile.DataGrid.Internal;
using DevExpress.Mobile.DataGrid.Native;
using DevExpress.Mobile.DataGrid.Theme;
using DevExpress.Mobile.DataGrid.Utils;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid {
    public partial class GridControl {
        /// <summary>
        /// Defaults to false. Any change makes the filter row arrange its content again.
        /// </summary>
        public static readonly BindableProperty IsAutoFilterPanelVisibleProperty = BindingUtils.CreateProperty<GridControl, bool>(o => o.IsAutoFilterPanelVisible, false, OnIsAutoFilterPanelVisibleChanged);
        static void OnIsAutoFilterPanelVisibleChanged(BindableObject obj, bool oldValue, bool newValue) {
            ((GridControl)obj).autoFilterProvider.RaiseContentArranged();
        }
        /// <summary>
        /// Shows the filter row under the headers.
        /// </summary>
        public bool IsAutoFilterPanelVisible { get { return (bool)GetValue(IsAutoFilterPanelVisibleProperty); } set { SetValue(IsAutoFilterPanelVisibleProperty, value); } }

        internal ConditionalFormattingEngine formattingEngine;
        HeadersContainer headersContainer;
        AutoFilterRowContentProvider autoFilterProvider;
        AutoFilterPanelContainer autoFilterPanel;
        ScrollView scrollView;
        ScrollContentLayout scrollContentLayout;
        RowsLayout rowsLayout;
        ColumnCellsLayout totalSummaryRow;
        PullToRefreshView pullToRefreshView;
        /// <summary>
        /// Set at the first layout that has a positive width, so the platform check runs only once.
        /// </summary>
        bool platformChecked;

        /// <summary>
        /// Rows of the grid: headers, filter row, the rows in a scroll view, total summaries.
        /// </summary>
        void InitializeViews() {
            formattingEngine = new ConditionalFormattingEngine(this);
            RowSpacing = 0;
            ColumnSpacing = 0;
            // Only the third row, which holds the data rows, takes the remaining height. The other
            // rows size to their content.
            foreach(GridLength height in new[] { GridLength.Auto, GridLength.Auto, GridLength.Star, GridLength.Auto })
                RowDefinitions.Add(new RowDefinition { Height = height });
            ColumnDefinitions.Add(new ColumnDefinition());
            headersContainer = new HeadersContainer(this);
            autoFilterProvider = new AutoFilterRowContentProvider(this);
            autoFilterPanel = new AutoFilterPanelContainer(autoFilterProvider);
            rowsLayout = new RowsLayout(this, new DataRowContentProvider(this));
            GridScrollView scroll = new GridScrollView();
            scrollContentLayout = new ScrollContentLayout(scroll, rowsLayout, editRowLayout, rowsLayout, RowHeight);
            scroll.Content = scrollContentLayout;
            // The scroll view's position and size are forwarded to the scroll content. The scroll
            // content can in turn ask the scroll view to move to an offset without animation.
            scroll.Scrolled += (s, e) => ((IScrollViewDelegate)scrollContentLayout).SetOffset(new Point(e.ScrollX, e.ScrollY));
            scroll.SizeChanged += (s, e) => ((IScrollViewDelegate)scrollContentLayout).SetSize(scroll.Bounds.Size);
            ((IScrollViewDelegate)scrollContentLayout).ScrolledTo += (s, e) => scroll.ScrollToAsync(e.Offset.X, e.Offset.Y, false);
            scrollView = scroll;
            totalSummaryRow = new ColumnCellsLayout(this, ThemeManager.Theme.TotalSummaryCustomizer);
            pullToRefreshView = new PullToRefreshView();
            Children.Add(headersContainer, 0, 0);
            Children.Add(autoFilterPanel, 0, 1);
            // The pull-to-refresh view and the scroll view share row 2, and the scroll view, added
            // later, lies on top.
            Children.Add(pullToRefreshView, 0, 2);
            Children.Add(scrollView, 0, 2);
            Children.Add(totalSummaryRow, 0, 3);
            // Data or format-condition changes refill the rows in view, while total-summary
            // changes rebuild the summary row.
            dataController.Changed += (s, e) => RefreshRows();
            formatConditions.CollectionChanged += (s, e) => RefreshRows();
            TotalSummaries.CollectionChanged += (s, e) => UpdateTotalSummaryRow();
            // The constructor also subscribes to ColumnPropertyChanged, but for IsVisible. This
            // handler reacts only to Width.
            columns.ColumnPropertyChanged += (s, e) => {
                if(e.PropertyName == "Width")
                    ArrangeColumns();
            };
            UpdateTotalSummaryRow();
        }
        /// <summary>
        /// Columns were added, removed, shown or hidden: header, filter row, rows and summary row follow.
        /// </summary>
        void OnColumnsChanged() {
            // The formatting engine is reset before the rows are recreated for the new column set.
            formattingEngine.Reset();
            CalculateColumnWidths(Width);
            headersContainer.Children.Clear();
            // One header per visible column, in order, bound through a GridColumnData built for
            // that column and header.
            foreach(GridColumn column in visibleColumns) {
                HeaderView header = new HeaderView();
                header.BindingContext = new GridColumnData(column, header);
                headersContainer.Children.Add(header);
            }
            UpdateTotalSummaryRow();
            autoFilterProvider.RaiseContentInvalidated();
            rowsLayout.RecreateRows();
        }
        internal RowContainer FindRowContainer(int rowHandle) {
            return rowsLayout.FindRow(rowHandle);
        }
        /// <summary>
        /// Fills the rows in view again (data, selection or format conditions changed).
        /// </summary>
        void RefreshRows() {
            // Resets the formatting engine before the rows update, just as OnColumnsChanged does
            // before recreating them.
            formattingEngine.Reset();
            rowsLayout.UpdateRows();
        }
        /// <summary>
        /// Shares the grid's width among the columns again and lays out every row by the new widths.
        /// </summary>
        void ArrangeColumns() {
            CalculateColumnWidths(Width);
            headersContainer.ForceLayout();
            totalSummaryRow.ForceLayout();
            autoFilterProvider.RaiseContentArranged();
            rowsLayout.UpdateRows();
        }
        void UpdateTotalSummaryRow() {
            // Old cells drop their event subscriptions before the row is cleared.
            foreach(BaseCellView view in totalSummaryRow.Children)
                view.UnsubscribeEvents();
            totalSummaryRow.Children.Clear();
            foreach(GridColumn column in visibleColumns) {
                // Only the first total summary for a column's field is shown. A column with none
                // gets an empty BaseCellView, so each cell stays under its column.
                GridColumnSummary summary = TotalSummaries.FirstOrDefault(item => item.FieldName == column.FieldName);
                LabelControl label = new LabelControl();
                ThemeManager.Theme.TotalSummaryCustomizer.Font.ApplyToLabel(label);
                totalSummaryRow.Children.Add(summary == null ? new BaseCellView() : new TotalSummaryView(label) { BindingContext = new TotalSummaryItemData(summary, column.DisplayFormat) });
            }
            // The row is hidden when no visible column has a total summary.
            totalSummaryRow.IsVisible = totalSummaryRow.Children.Any(view => view is TotalSummaryView);
        }
        /// <summary>
        /// At the first layout the grid warns, over its rows, when the platform part was not initialized.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height) {
            // Layouts with zero width are skipped, so the check waits for a real size.
            if(!platformChecked && width > 0) {
                platformChecked = true;
                if(!PlatformHelper.IsDevExpressPlatformInitialized())
                    PlatformHelper.AppendWarningMessage(this);
            }
            // Widths follow every size change and are set before the base layout runs.
            CalculateColumnWidths(width);
            base.OnSizeAllocated(width, height);
        }
        void CalculateColumnWidths(double width) {
            LayoutCalculator.CalculateWidths(new List<ILayoutCalculatorItem>(visibleColumns), width);
        }
    }
}
