/*
 * Provides a grid data source that has no rows and no groups. Every query returns zero, null, -1
 * or int.MinValue, the sorting, grouping and filtering flags are all false, and add, delete and
 * selection requests change nothing. A separate converter maps the ListChangedEventArgs of a
 * binding list onto the equivalent NotifyCollectionChangedEventArgs, reading the affected item
 * from the list by index.
 */
using System;

using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using DevExpress.Mobile.DataGrid.Internal;

namespace DevExpress.Mobile.DataGrid {
    public class EmptyGridDataSource : IGridDataSource {
        private NotifyCollectionChangedEventHandler onRowCollectionChanged;
        private NotifyCollectionChangedEventHandler onGroupCollectionChanged;


        public bool SupportsSorting { get { return false; } }
        public bool SupportsGrouping { get { return false; } }

        public bool SupportsFiltering { get { return false; } }
        public IRowData GetRow(int rowHandle, IRowData reuseRow) {
            return null;
        }

        public IEditableRowData CreateNewRow() {
            return null;
        }

        /// <summary>
        /// Discards the row data and returns int.MinValue as the resulting handle, the same value
        /// DeleteRow returns.
        /// </summary>
        public int AddNewRow(IEditableRowData rowData) {
            return int.MinValue;
        }

        public int DeleteRow(int rowHandle) {
            return int.MinValue;
        }

        public int RowCount { get { return 0; } }

        /// <summary>
        /// Always reads -1 and ignores assignments, so the selection can never change.
        /// </summary>
        public int SelectedRow {
            get { return -1; }
            set { }
        }
        /// <summary>
        /// Reports this class's own runtime type, because there is no underlying collection whose
        /// type could be reported.
        /// </summary>
        public Type ActualDataSourceType { get { return this.GetType(); } }

        /// <summary>
        /// Both events are implemented explicitly and backed by private delegate fields, so they
        /// can only be subscribed through an IGridDataSource reference.
        /// </summary>
        event NotifyCollectionChangedEventHandler IGridDataSource.RowCollectionChanged {
            add { onRowCollectionChanged += value; }
            remove { onRowCollectionChanged -= value; }
        }

        event NotifyCollectionChangedEventHandler IGridDataSource.GroupCollectionChanged {
            add { onGroupCollectionChanged += value; }
            remove { onGroupCollectionChanged -= value; }
        }

        IGroupInfo IGridDataSource.GetGroup(int groupHandle) {
            return null;
        }

        int IGridDataSource.GroupCount { get { return 0; } }
    }    
   
    class EventArgsConverter {
        /// <summary>
        /// Items for Add, Move and Replace are read from bindingList at NewIndex, so the list must
        /// already reflect the change when this is called. For example, a move from index 2 to
        /// index 5 yields a Move whose item is the one now at 5, with new index 5 and old index 2.
        /// </summary>
        public static NotifyCollectionChangedEventArgs Convert(ListChangedEventArgs e, IBindingList bindingList) {
            switch (e.ListChangedType) {
                case ListChangedType.ItemAdded:
                    return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, bindingList[e.NewIndex], e.NewIndex);
                case ListChangedType.ItemDeleted:
                    // The removed item is no longer in the list, so only its index (NewIndex) is
                    // passed, with null as the item.
                    return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (object)null, e.NewIndex);
                case ListChangedType.ItemMoved:
                    return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, bindingList[e.NewIndex], e.NewIndex, e.OldIndex);
                case ListChangedType.Reset:
                    return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                default:
                    // Any other change type becomes Replace, with the item now at NewIndex as the
                    // new item and null as the old item.
                    return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, bindingList[e.NewIndex], null, e.NewIndex);
            }
        }
    }
}
