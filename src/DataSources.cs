/*
 * Declares the row, group and data source contracts of the grid and a data source backed by a
 * list. In ListGridDataSourceBase a row handle is the list index. Rows reuse a ListRowData that
 * reads and writes item properties by reflection along a dotted path. The list's own change events
 * are forwarded as RowCollectionChanged. This source reports no sorting, grouping or filtering
 * support and has no groups. Its two subclasses differ in how they learn the item type used by
 * CreateNewRow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using DevExpress.Mobile.DataGrid.Internal;

namespace DevExpress.Mobile.DataGrid {
    public interface IRowData {
        int RowHandle { get; set; }
        object DataObject { get; }
        object GetFieldValue(string fieldName);
        T GetFieldValueGeneric<T>(string fieldName);
    }
    public interface IGroupInfo {
        string FieldName { get; }
        object Value { get; }
        IList<GridColumnSummary> Summaries { get; }
    }
    public interface IGridDataSource {
        bool SupportsSorting { get; }
        bool SupportsGrouping { get; }
        bool SupportsFiltering { get; }
        IRowData GetRow(int rowHandle, IRowData reuseRow);
        IEditableRowData CreateNewRow();
        int AddNewRow(IEditableRowData rowData);
        int DeleteRow(int rowHandle);
        int RowCount { get; }
        int SelectedRow { get; set; }
        Type ActualDataSourceType { get; }
        event NotifyCollectionChangedEventHandler RowCollectionChanged;
        event NotifyCollectionChangedEventHandler GroupCollectionChanged;
        IGroupInfo GetGroup(int groupHandle);
        int GroupCount { get; }
    }
    public class CustomNotifyCollectionChangedEventArgs : NotifyCollectionChangedEventArgs {
        CustomNotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action) : base(action) {
        }
        CustomNotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList items, int index) : base(action, items, index) {
        }
        CustomNotifyCollectionChangedEventArgs(IList newItems, IList oldItems, int index) : base(NotifyCollectionChangedAction.Replace, newItems, oldItems, index) {
        }
        CustomNotifyCollectionChangedEventArgs(IList items, int index, int oldIndex) : base(NotifyCollectionChangedAction.Move, items, index, oldIndex) {
        }
        /// <summary>
        /// Builds a new instance for the same action, copying the items and indexes that action
        /// uses. Reset, and any other action, falls to the action-only constructor.
        /// </summary>
        public static CustomNotifyCollectionChangedEventArgs Create(NotifyCollectionChangedEventArgs e) {
            switch(e.Action) {
                case NotifyCollectionChangedAction.Add:
                    return new CustomNotifyCollectionChangedEventArgs(e.Action, e.NewItems, e.NewStartingIndex);
                case NotifyCollectionChangedAction.Remove:
                    return new CustomNotifyCollectionChangedEventArgs(e.Action, e.OldItems, e.OldStartingIndex);
                case NotifyCollectionChangedAction.Replace:
                    return new CustomNotifyCollectionChangedEventArgs(e.NewItems, e.OldItems, e.NewStartingIndex);
                case NotifyCollectionChangedAction.Move:
                    return new CustomNotifyCollectionChangedEventArgs(e.NewItems, e.NewStartingIndex, e.OldStartingIndex);
                default:
                    return new CustomNotifyCollectionChangedEventArgs(e.Action);
            }
        }
    }
    /// <summary>
    /// A row of a list source: reads and writes the item's public properties by name; a dotted name
    /// reaches a nested property.
    /// </summary>
    class ListRowData : IEditableRowData {
        public int RowHandle { get; set; }
        public object DataObject { get; set; }
        public object GetFieldValue(string fieldName) {
            object value = DataObject;
            // For "Customer.Name", reads Customer and then its Name. A null value or a missing
            // public property at any step gives null.
            foreach(string name in fieldName.Split('.')) {
                PropertyInfo property = value == null ? null : value.GetType().GetRuntimeProperty(name);
                if(property == null)
                    return null;
                value = property.GetValue(value);
            }
            return value;
        }
        public T GetFieldValueGeneric<T>(string fieldName) {
            object value = GetFieldValue(fieldName);
            // A null value gives default(T), such as 0 for int. Otherwise the cast unboxes and
            // needs the exact type, so reading an int value as long throws InvalidCastException.
            return value == null ? default(T) : (T)value;
        }
        public void SetFieldValue(string fieldName, object value) {
            int dot = fieldName.LastIndexOf('.');
            // The owner is DataObject for a plain name, or the value at the path before the last
            // dot. For "Customer.Name", Name is set on the Customer object. A null owner or a
            // missing property throws.
            object owner = dot < 0 ? DataObject : GetFieldValue(fieldName.Substring(0, dot));
            owner.GetType().GetRuntimeProperty(fieldName.Substring(dot + 1)).SetValue(owner, value);
        }
    }
    /// <summary>
    /// Rows of a list, one per item; reports the list's changes as RowCollectionChanged.
    /// </summary>
    public abstract class ListGridDataSourceBase : IGridDataSource {
        protected IList Items { get; private set; }
        protected void SetItems(IList items) {
            Items = items;
            // INotifyCollectionChanged is checked first, so a list that also implements
            // IBindingList is heard only through CollectionChanged. Other lists raise no row
            // changes.
            if(items is INotifyCollectionChanged notifying)
                notifying.CollectionChanged += (s, e) => RaiseRowCollectionChanged(e);
            else if(items is IBindingList bindingList)
                bindingList.ListChanged += (s, e) => RaiseRowCollectionChanged(EventArgsConverter.Convert(e, bindingList));
        }
        void RaiseRowCollectionChanged(NotifyCollectionChangedEventArgs e) {
            if(RowCollectionChanged != null) RowCollectionChanged(this, e);
        }
        internal abstract Type ItemType { get; }
        public bool SupportsSorting { get { return false; } }
        public bool SupportsGrouping { get { return false; } }
        public bool SupportsFiltering { get { return false; } }
        public IRowData GetRow(int rowHandle, IRowData reuseRow) {
            // A reuseRow is reused only when it is a ListRowData; null or any other type gets a
            // new row.
            ListRowData row = reuseRow as ListRowData ?? new ListRowData();
            row.RowHandle = rowHandle;
            // The handle is used directly as the list index; an out-of-range handle throws.
            row.DataObject = Items[rowHandle];
            return row;
        }
        public IEditableRowData CreateNewRow() {
            Type type = ItemType;
            // RowHandle int.MinValue marks a row that is not yet in the list. Returns null when
            // ItemType is null.
            return type == null ? null : new ListRowData { RowHandle = int.MinValue, DataObject = Activator.CreateInstance(type) };
        }
        /// <summary>
        /// The returned handle is the index reported by IList.Add.
        /// </summary>
        public int AddNewRow(IEditableRowData rowData) { return Items.Add(rowData.DataObject); }
        public int DeleteRow(int rowHandle) {
            Items.RemoveAt(rowHandle);
            // Returns the same handle it was given.
            return rowHandle;
        }
        public int RowCount { get { return Items.Count; } }
        public int SelectedRow { get; set; }
        public Type ActualDataSourceType { get { return Items.GetType(); } }
        public event NotifyCollectionChangedEventHandler RowCollectionChanged;
        /// <summary>
        /// The empty accessors drop every subscription, so no group change is ever raised.
        /// </summary>
        event NotifyCollectionChangedEventHandler IGridDataSource.GroupCollectionChanged { add { } remove { } }
        public IGroupInfo GetGroup(int groupHandle) { return null; }
        public int GroupCount { get { return 0; } }
    }
    public class GenericListGridDataSource<T> : ListGridDataSourceBase {
        /// <summary>
        /// The setter casts to the non-generic IList, so a list that implements only IList&lt;T&gt;
        /// throws InvalidCastException.
        /// </summary>
        public IList<T> List { get { return (IList<T>)Items; } set { SetItems((IList)value); } }
        internal override Type ItemType { get { return typeof(T); } }
    }
    public class ObjectListGridDataSource : ListGridDataSourceBase {
        public IList List { get { return Items; } set { SetItems(value); } }
        /// <summary>
        /// Takes the runtime type of the first item. An empty list gives null, and CreateNewRow
        /// then returns null.
        /// </summary>
        internal override Type ItemType { get { return Items.Count > 0 ? Items[0].GetType() : null; } }
    }
}
