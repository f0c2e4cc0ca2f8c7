/*
 * Holds the grid's core state and public API: the columns, format conditions, command bindings and
 * a GridDataController. The controller's data source is an UnboundColumnsDataSource that wraps
 * whatever source the factory makes from ItemsSource. Setting ItemsSource swaps that inner source,
 * rebuilds the sorting manager and refreshes the controller. Changes to the column collection or
 * to column visibility rebuild the visible column list and then the views. Group and row queries
 * pass straight to the data controller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using DevExpress.Mobile.Core;
using DevExpress.Mobile.DataGrid.Commands;
using DevExpress.Mobile.DataGrid.Internal;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid {
    /// <summary>
    /// The data grid: a header, an optional filter row, the rows in a scroll view and a total
    /// summary row, over a list given as ItemsSource. Its parts live in the GridControl.*.cs files.
    /// </summary>
    public partial class GridControl : Grid, ICustomCellTextProvider, ISelectedRowHandleProvider {
        internal static bool PlatformInitialized { get; set; }
        internal static bool RendererLoaded { get; set; }

        /// <summary>
        /// ItemsSource defaults to null and SortMode to SingleColumn. Changing either one rebuilds
        /// the sorting manager.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindingUtils.CreateProperty<GridControl, object>(o => o.ItemsSource, null, OnItemsSourceChanged);
        public static readonly BindableProperty SortModeProperty = BindingUtils.CreateProperty<GridControl, GridSortMode>(o => o.SortMode, GridSortMode.SingleColumn, OnSortModeChanged);

        static void OnItemsSourceChanged(BindableObject obj, object oldValue, object newValue) {
            GridControl grid = (GridControl)obj;
            // The same unbound wrapper stays the controller's source, and only its inner source is
            // replaced.
            grid.unboundDataSource.DataSource = GridDataSourceFactory.Instance.Create(newValue);
            // Sorting is rebuilt for the new source before the controller refreshes.
            grid.CreateSortingColumnManager();
            grid.dataController.Refresh();
        }
        static void OnSortModeChanged(BindableObject obj, GridSortMode oldValue, GridSortMode newValue) {
            ((GridControl)obj).CreateSortingColumnManager();
        }

        readonly GridColumnCollection columns = new GridColumnCollection();
        readonly FormatConditionCollection formatConditions = new FormatConditionCollection();
        readonly GestureCommandBindingCollection commandBindings = new GestureCommandBindingCollection();
        readonly GridDataController dataController = new GridDataController();
        /// <summary>
        /// Starts over an EmptyGridDataSource, so the controller has a source before ItemsSource is
        /// ever set.
        /// </summary>
        readonly UnboundColumnsDataSource unboundDataSource = new UnboundColumnsDataSource(new EmptyGridDataSource());
        /// <summary>
        /// Columns with IsVisible set, in collection order. UpdateVisibleColumns rebuilds this list
        /// from scratch.
        /// </summary>
        readonly List<GridColumn> visibleColumns = new List<GridColumn>();
        SortingColumnManager sortingColumnManager;
        /// <summary>
        /// While this is set, CheckExecuteTapEventPossibility refuses every tap.
        /// </summary>
        internal bool isColumnResizing;

        /// <summary>
        /// Order matters here. The controller gets its columns and source before the sorting
        /// manager is created from them, and the views are built before the command bindings hook
        /// their events.
        /// </summary>
        public GridControl() {
            dataController.Columns = columns;
            dataController.DataSource = unboundDataSource;
            dataController.CustomSummary += (s, e) => { if(CustomSummary != null) CustomSummary(this, e); };
            columns.CollectionChanged += OnColumnsCollectionChanged;
            columns.ColumnPropertyChanged += (s, e) => {
                if(e.PropertyName == "IsVisible")
                    UpdateVisibleColumns();
            };
            CreateSortingColumnManager();
            InitializeViews();
            InitializeCommandBindings();
        }

        public object ItemsSource { get { return GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public GridSortMode SortMode { get { return (GridSortMode)GetValue(SortModeProperty); } set { SetValue(SortModeProperty, value); } }
        public GridColumnCollection Columns { get { return columns; } }
        public FormatConditionCollection FormatConditions { get { return formatConditions; } }
        public GestureCommandBindingCollection CommandBindings { get { return commandBindings; } }
        public GridDataController DataController { get { return dataController; } }
        public ObservableCollection<GridColumnSummary> TotalSummaries { get { return dataController.TotalSummaries; } }
        public ObservableCollection<GridColumnSummary> GroupSummaries { get { return dataController.GroupSummaries; } }
        public IReadOnlyList<GridColumn> VisibleColumns { get { return visibleColumns; } }
        public double RowHeight { get; set; } = 40;
        public bool AllowResizeColumns { get; set; } = true;
        /// <summary>
        /// Starts at int.MinValue. Every set refreshes the rows in view, even when the value is
        /// unchanged.
        /// </summary>
        int selectedRowHandle = int.MinValue;
        public int SelectedRowHandle { get { return selectedRowHandle; } set { selectedRowHandle = value; RefreshRows(); } }
        internal GridColumn CommandColumn { get; set; }
        internal int CommandRowIndex { get; set; }

        public event EventHandler<CustomSummaryEventArgs> CustomSummary;
        public event EventHandler<RowTapEventArgs> RowTap;
        public event EventHandler<RowDoubleTapEventArgs> RowDoubleTap;
        /// <summary>
        /// Asked once per unbound column for the function that reads its value.
        /// </summary>
        public event CreateUnboundFieldFunctionEventHandler CreateUnboundFieldFunction {
            add { unboundDataSource.CreateUnboundFieldFunction += value; }
            remove { unboundDataSource.CreateUnboundFieldFunction -= value; }
        }
        /// <summary>
        /// Asked once per unbound column for the action that writes its value.
        /// </summary>
        public event CreateUnboundFieldFunctionEventHandler CreateUnboundFieldSetter {
            add { unboundDataSource.CreateUnboundFieldSetter += value; }
            remove { unboundDataSource.CreateUnboundFieldSetter -= value; }
        }

        public IRowData GetRow(int rowHandle) {
            return dataController.GetRowByHandle(rowHandle, null);
        }
        public IGroupInfo GetGroupInfo(int rowHandle) {
            return dataController.GetGroupInfo(rowHandle);
        }
        public bool IsGroupCollapsed(int rowHandle) {
            InnerGroupInfo info = dataController.GetGroupInfo(rowHandle);
            // A handle with no group info counts as not collapsed.
            return info != null && info.IsCollapsed;
        }
        public void CollapseGroup(int rowHandle) {
            dataController.SetGroupCollapsed(rowHandle, true);
        }
        public void ExpandGroup(int rowHandle) {
            dataController.SetGroupCollapsed(rowHandle, false);
        }

        void CreateSortingColumnManager() {
            // The previous manager is disposed before a new one is created for the current
            // SortMode.
            if(sortingColumnManager != null)
                sortingColumnManager.Dispose();
            sortingColumnManager = SortingColumnManager.Create(columns, dataController, SortMode, true);
        }
        void OnColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Unbound fields are rebuilt from the columns before the visible list, so the rebuilt
            // rows see the current fields.
            unboundDataSource.UpdateUnboundFields(columns);
            UpdateVisibleColumns();
        }
        void UpdateVisibleColumns() {
            visibleColumns.Clear();
            foreach(GridColumn column in columns) {
                if(column.IsVisible)
                    visibleColumns.Add(column);
            }
            OnColumnsChanged();
        }
        internal void RaiseRowTap(RowTapEventArgs e) {
            if(RowTap != null) RowTap(this, e);
        }
        internal void RaiseRowDoubleTap(RowDoubleTapEventArgs e) {
            if(RowDoubleTap != null) RowDoubleTap(this, e);
        }

        /// <summary>
        /// Cell text is never customized: Customize returns the display text unchanged.
        /// </summary>
        bool ICustomCellTextProvider.CanCustomize { get { return false; } }
        object ICustomCellTextProvider.Customize(object value, string displayText, int rowHandle, string fieldName) {
            return displayText;
        }
    }
}
