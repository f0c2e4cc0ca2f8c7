/*
 * Connects a column collection to a data controller. After each column addition, removal or
 * property change, it sets the controller's Comparer and GroupBy from the columns. Create picks
 * the single-column or multi-column subclass from the sort mode, and the subclass keeps SortIndex
 * values consistent and builds the comparer. PrepareGrouping clears IsGrouped on all but one
 * column. IsProcessing marks a batch of column edits, during which grouping preparation and
 * GroupAndSortData do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using DevExpress.Utils;
namespace DevExpress.Mobile.DataGrid.Internal {   
    abstract class SortingColumnManager : IDisposable {
        GridColumnCollection columns;      
        readonly ISortGroupDataSettings dataController;
        /// <summary>
        /// With canProcess false the comparers are not pushed to the controller until a later
        /// column change.
        /// </summary>
        public static SortingColumnManager Create(GridColumnCollection columns, ISortGroupDataSettings dataController, GridSortMode sortMode, bool canProcess) {
            SortingColumnManager manager = null;
            if(sortMode == GridSortMode.SingleColumn)
                manager = new SingleSortingColumnManager(dataController);
            else
                manager = new MultipleSortingColumnManager(dataController);
            manager.SetColumnsCollection(columns, canProcess);
            return manager;
        }
        protected GridColumnCollection Columns {
            get { return columns; }
            private set {
                // Assigning the same collection again is ignored. A new collection detaches the
                // handlers from the old one first.
                if(columns == value) return;
                UnsubscribeColumnsEvents();
                columns = value;
                SubscribeColumnsEvents();
            }
        }
        protected bool IsProcessing { get; set; }
        public SortingColumnManager(ISortGroupDataSettings dataController) {
            this.dataController = dataController;
            IsProcessing = false;
        }
        GroupDescriptor<IRowData> CreateGroupComparer() {
            // Returns the first visible grouped column in collection order, so a grouped column
            // that is hidden yields no grouping.
            if(Columns == null) return null;
            foreach(GridColumn column in Columns) {
                if(column.IsGrouped && column.IsVisible) return column.GroupComparer;
            }
            return null;
        }
        void SetColumnPropertyAccessor(GridColumn column) {
            // The accessor is looked up by FieldName and refreshed when FieldName, DisplayMember
            // or ValueMember changes.
            column.SetPropertyAccessor(dataController.GetPropertyAccessor(column.FieldName));
        }
        GridColumn GetFirstGroupColumn() {
            foreach(GridColumn column in Columns) {
                if(column.IsGrouped) return column;
            }
            return null;
        }
        void PrepareGrouping(GridColumn column) {
            if(IsProcessing) return;
            IsProcessing = true;            
            if(Columns != null) {
                // The column passed in keeps grouping if it is grouped. Otherwise the first
                // grouped column in collection order does, and every other column is ungrouped.
                GridColumn groupColumn = column != null && column.IsGrouped ? column : null;
                if(groupColumn == null) groupColumn = GetFirstGroupColumn();
                foreach(GridColumn item in Columns) {
                    if(item != groupColumn) item.IsGrouped = false;
                }
            }
            IsProcessing = false;
        }
        /// <summary>
        /// The accessor is set first so the comparers can read values. Sort indexes and grouping
        /// are then settled before anything is pushed.
        /// </summary>
        void ProcessGroupAndSort(GridColumn addedColumn, bool canProcess) {
            if(addedColumn != null) SetColumnPropertyAccessor(addedColumn);
            PrepareSorting(addedColumn);
            PrepareGrouping(addedColumn);            
            if(canProcess) GroupAndSortData();
        }
        void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            GridColumn column = sender as GridColumn;
            switch(e.PropertyName) {
                case "SortOrder":
                    SortOrderChanged(column, column.SortOrder);
                    break;
                case "SortIndex":
                    SortIndexChanged(column, column.SortIndex);
                    break;
                case "FieldName":
                case "DisplayMember":
                case "ValueMember":
                        SetColumnPropertyAccessor(column);
                        GroupAndSortData();
                        break;
                case "DisplayFormat":
                    break;
                case "GroupInterval":
                case "IsGrouped":
                     // IsGrouped changes raised by PrepareGrouping's own writes arrive while
                     // IsProcessing is true and are dropped here.
                     if(IsProcessing) return;
                     PrepareGrouping(column);
                     GroupAndSortData();
                     break;
                case "IsVisible":
                     GroupAndSortData();
                     break;
            }
        }
        void OnColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            switch(e.Action) {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    // Only the first new item is processed, and a moved or replaced column is
                    // handled like an added one.
                    ProcessGroupAndSort((GridColumn)e.NewItems[0], true);
                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Reset:
                    // Without an added column, sort indexes and grouping are worked out again from
                    // the remaining columns.
                    ProcessGroupAndSort(null, true);
                    break;
            }
        }
        void SubscribeColumnsEvents() {
            if(Columns == null) return;
            Columns.CollectionChanged += OnColumnsCollectionChanged;
            Columns.ColumnPropertyChanged += OnColumnPropertyChanged;
        }
        void UnsubscribeColumnsEvents() {
            if(Columns == null) return;
            Columns.CollectionChanged -= OnColumnsCollectionChanged;
            Columns.ColumnPropertyChanged -= OnColumnPropertyChanged;
        }
        protected abstract void SortOrderChanged(GridColumn sender, DevExpress.Data.ColumnSortOrder sortOrder);
        protected abstract void SortIndexChanged(GridColumn sender, int sortIndex);
        protected abstract SortDescriptor<IRowData> CreateSortComparer();
        protected abstract void PrepareSorting(GridColumn addedColumn);
        protected virtual void Dispose(bool disposing) {
            if(disposing) UnsubscribeColumnsEvents();
        }
        public void GroupAndSortData() {
            // Does nothing during a batch of column edits; callers run it again after the batch.
            if(!IsProcessing) {
                dataController.Comparer = CreateSortComparer();
                dataController.GroupBy = CreateGroupComparer();
            }
        }
        public void SetColumnsCollection(GridColumnCollection columns, bool canProcess) {
            // Setting Columns attaches the handlers before the accessors are assigned.
            Columns = columns;
            if(Columns != null) {
                foreach(GridColumn column in Columns) {
                    SetColumnPropertyAccessor(column);
                }
            }            
            ProcessGroupAndSort(null, canProcess);
        }
        public void Dispose() {
            Dispose(true);
        }
    }            
}
