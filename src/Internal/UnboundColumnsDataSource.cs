/*
 * Wraps a grid data source to add unbound columns, whose values come from delegates rather than
 * from the underlying rows. Getter and setter delegates are created lazily per field by raising
 * events, and GetRow wraps inner rows in GridRowData so field access goes through them. Between
 * BeginSort and the matching EndSort, computed unbound values are cached per field and row handle,
 * and every row, group or source change clears that cache. Row and group collection events of the
 * inner source are re-raised with this object as sender, and most other members pass straight
 * through.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;


namespace DevExpress.Mobile.DataGrid.Internal {
    public class UnboundColumnsDataSource : IGridDataSource, IGridDataSourceSupportSortCache {
        /// <summary>
        /// Fallback getter for unbound fields with no handler-supplied function; it yields null for
        /// every row.
        /// </summary>
        static readonly Func<IRowData, object> undefined = (row) => { return null; };
        /// <summary>
        /// Fallback setter that ignores the value.
        /// </summary>
        static readonly Action<IRowData, object> undefinedSetter = (row, value) => { };
        /// <summary>
        /// Keys are unbound field names; a null value marks a field not yet resolved through
        /// CreateUnboundFieldFunction.
        /// </summary>
        readonly Dictionary<string, Func<IRowData, object>> unboundFields = new Dictionary<string, Func<IRowData, object>>();
        Dictionary<string, Func<IRowData, object>> UnboundFields { get { return unboundFields; } }
       
        readonly Dictionary<string, Action<IRowData, object>> unboundFieldsSetters = new Dictionary<string, Action<IRowData, object>>();
        Dictionary<string, Action<IRowData, object>> UnboundFieldsSetters { get { return unboundFieldsSetters; } }

        /// <summary>
        /// With no unbound columns, GetRow hands out the inner rows unwrapped.
        /// </summary>
        bool HasUnboundColumns { get { return UnboundFields.Count > 0; } }

        IGridDataSource dataSource;
        public IGridDataSource DataSource {
            get { return dataSource; }
            set {
                if(dataSource == value)
                    return;
                // Null is replaced by an empty source, so dataSource stays non-null once the
                // constructor has run.
                if(value == null)
                    value = new EmptyGridDataSource();
                // Handlers are detached from the old source before the swap and attached to the
                // new one after it, so only one source feeds events at a time.
                UnsubscribeDataSourceEvents();
                // The selection is read from the old source before the swap, so the new source
                // keeps the current selection (the first source keeps its own).
                int selectedRow = dataSource != null ? SelectedRow : value.SelectedRow;
                dataSource = value;
                dataSource.SelectedRow = selectedRow;
                SubscribeDataSourceEvents();
                ResetValuesCache();
            }
        }
        public bool SupportsSorting { get { return dataSource.SupportsSorting; } }
        public bool SupportsGrouping { get { return dataSource.SupportsGrouping; } }
        public bool SupportsFiltering { get { return dataSource.SupportsFiltering; } }
        public int RowCount { get { return dataSource.RowCount; } }

        /// <summary>
        /// The outer key is the field name and the inner key the row handle; it is filled only
        /// while a sort is in progress.
        /// </summary>
        Dictionary<string, Dictionary<int, object>> valuesCache = new Dictionary<string, Dictionary<int, object>>();

        public int SelectedRow {
            get { return dataSource.SelectedRow; }
            set { dataSource.SelectedRow = value; }
        }

        public Type ActualDataSourceType {
            get {
                if(DataSource != null)
                    return DataSource.ActualDataSourceType;
                return GetType();
            }
        }
        public UnboundColumnsDataSource(IGridDataSource dataSource) {
            DataSource = dataSource;
        }
        /// <summary>
        /// Registers each unbound column with null placeholders, so previously created delegates
        /// are discarded and the events fire again on next access. Two unbound columns with the
        /// same FieldName make Dictionary.Add throw an ArgumentException.
        /// </summary>
        public void UpdateUnboundFields(GridColumnCollection columns) {
            UnboundFields.Clear();
            UnboundFieldsSetters.Clear();
            foreach(GridColumn column in columns) {
                if(column.IsUnbound) {
                    UnboundFields.Add(column.FieldName, null);
                    UnboundFieldsSetters.Add(column.FieldName, null);
                }
            }

            ResetValuesCache();
        }
        /// <summary>
        /// Returns null when the inner source cannot make a new row; otherwise the new row is
        /// wrapped so that unbound fields can be set on it.
        /// </summary>
        public IEditableRowData CreateNewRow() {
            var innerNewRow = dataSource.CreateNewRow();
            if(innerNewRow == null)
                return null;
            return new GridRowData(this) { InnerRowData = innerNewRow };
        }
        public int AddNewRow(IEditableRowData rowData) {
            ResetValuesCache();
            // A GridRowData wrapper is unwrapped so the inner source receives its own row object.
            var row = rowData as GridRowData;
            if(row == null)
                return dataSource.AddNewRow(rowData);
            return dataSource.AddNewRow(row.InnerRowData as IEditableRowData);
        }
        public int DeleteRow(int rowHandle) {
            if(dataSource != null) {
                ResetValuesCache();
                return dataSource.DeleteRow(rowHandle);
            }
            return int.MinValue;
        }
        public IRowData GetRow(int rowHandle, IRowData reuseRow) {
            if(!HasUnboundColumns)
                return dataSource.GetRow(rowHandle, reuseRow);

            // A reused wrapper passes its inner row back to the inner source for reuse; any other
            // reuse row is ignored and a new wrapper is made.
            GridRowData row = reuseRow as GridRowData;
            if(row == null)
                row = new GridRowData(this);
            row.InnerRowData = dataSource.GetRow(rowHandle, row.InnerRowData);

            // Null when the inner source has no row for this handle.
            if(row.InnerRowData == null)
                return null;
            return row;
        }
        #region SourceEvents
        void SubscribeDataSourceEvents() {
            if(DataSource != null) {
                DataSource.RowCollectionChanged += OnDataSourceRowCollectionChanged;
                dataSource.GroupCollectionChanged += OnDataSourceGroupCollectionChanged;
            }
        }
        void UnsubscribeDataSourceEvents() {
            if(DataSource != null) {
                DataSource.RowCollectionChanged -= OnDataSourceRowCollectionChanged;
                dataSource.GroupCollectionChanged -= OnDataSourceGroupCollectionChanged;
            }
        }
        /// <summary>
        /// The cache is cleared before listeners hear of the change, so values they read during a
        /// sort are recomputed.
        /// </summary>
        void OnDataSourceRowCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            ResetValuesCache();
            RaiseRowCollectionChanged(CustomNotifyCollectionChangedEventArgs.Create(e));
        }
        void OnDataSourceGroupCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            ResetValuesCache();
            RaiseGroupCollectionChanged(CustomNotifyCollectionChangedEventArgs.Create(e));
        }
        /// <summary>
        /// Explicit event, so subscribers get this wrapper as sender instead of the inner source.
        /// </summary>
        event NotifyCollectionChangedEventHandler IGridDataSource.RowCollectionChanged {
            add { onRowCollectionChanged += value; }
            remove { onRowCollectionChanged -= value; }
        }
        protected virtual void RaiseRowCollectionChanged(CustomNotifyCollectionChangedEventArgs e) {
            if(onRowCollectionChanged != null)
                onRowCollectionChanged(this, e);
        }
        NotifyCollectionChangedEventHandler onRowCollectionChanged;
        event NotifyCollectionChangedEventHandler IGridDataSource.GroupCollectionChanged {
            add { onGroupCollectionChanged += value; }
            remove { onGroupCollectionChanged -= value; }
        }
        protected virtual void RaiseGroupCollectionChanged(CustomNotifyCollectionChangedEventArgs e) {
            if(onGroupCollectionChanged != null)
                onGroupCollectionChanged(this, e);
        }
        NotifyCollectionChangedEventHandler onGroupCollectionChanged;

        /// <summary>
        /// Grouping calls return null or 0 when the inner source does not support grouping.
        /// </summary>
        IGroupInfo IGridDataSource.GetGroup(int groupHandle) {
            if(DataSource != null && DataSource.SupportsGrouping)
                return DataSource.GetGroup(groupHandle);
            return null;
        }
        int IGridDataSource.GroupCount {
            get {
                if(DataSource != null && DataSource.SupportsGrouping)
                    return DataSource.GroupCount;
                return 0;
            }
        }
        #endregion
        /// <summary>
        /// Returns null for names that are not unbound fields. On the first request for a
        /// registered field, the placeholder is replaced by the function from
        /// CreateUnboundFieldFunction or by the null-yielding fallback. A registered field
        /// therefore never gets null, and the event is raised once per field until
        /// UpdateUnboundFields runs again.
        /// </summary>
        public Func<IRowData, object> TryGetUnboundField(string fieldName) {
            Func<IRowData, object> function;
            if(unboundFields.TryGetValue(fieldName, out function)) {
                if(function == null) {
                    function = RaiseCreateUnboundFieldFunction(fieldName);
                    unboundFields[fieldName] = function;
                }
                return function;
            }
            return null;
        }
        /// <summary>
        /// Resolves setters lazily in the same way as TryGetUnboundField, through
        /// CreateUnboundFieldSetter and the value-ignoring fallback.
        /// </summary>
        public Action<IRowData, object> TryGetUnboundFieldSetter(string fieldName) {
            Action<IRowData, object> setter;
            if(unboundFieldsSetters.TryGetValue(fieldName, out setter)) {
                if(setter == null) {
                    setter = RaiseCreateUnboundFieldSetter(fieldName);
                    unboundFieldsSetters[fieldName] = setter;
                }
                return setter;
            }
            return null;
        }
        public event CreateUnboundFieldFunctionEventHandler CreateUnboundFieldFunction;
        public event CreateUnboundFieldFunctionEventHandler CreateUnboundFieldSetter;

        /// <summary>
        /// With several subscribers, all see the same arguments, and the Function left after the
        /// last one runs is used.
        /// </summary>
        Func<IRowData, object> RaiseCreateUnboundFieldFunction(string fieldName) {
            if(CreateUnboundFieldFunction != null) {
                var e = new CreateUnboundFieldFunctionEventArgs();
                e.FieldName = fieldName;

                CreateUnboundFieldFunction(this, e);

                if(e.Function == null)
                    return undefined;
                else
                    return e.Function;
            }
            return undefined;
        }
        Action<IRowData, object> RaiseCreateUnboundFieldSetter(string fieldName) {
            if(CreateUnboundFieldSetter != null) {
                var e = new CreateUnboundFieldFunctionEventArgs();
                e.FieldName = fieldName;

                CreateUnboundFieldSetter(this, e);

                if(e.Setter == null)
                    return undefinedSetter;
                else
                    return e.Setter;
            }
            return undefinedSetter;
        }
        /// <summary>
        /// Returns true for every registered unbound field, even one using the fallback getter that
        /// yields null; false means the caller must read the inner row. For example, during a sort
        /// the first read of "Total" for row 5 runs the delegate and caches the result, and later
        /// reads for row 5 come from the cache until EndSort.
        /// </summary>
        public bool TryGetUnboundFieldValue(IRowData rowData, string fieldName, out object value) {
            if(TryGetCachedValue(rowData, fieldName, out value))
                return true;

            var unboundField = TryGetUnboundField(fieldName);
            if(unboundField != null) {
                value = unboundField(rowData);

                if(sortTransactionCount > 0)
                    SaveCachedValue(rowData, fieldName, value);
               
                return true;
            } else {
                value = null;
                return false;
            }
        }
        /// <summary>
        /// Outside a sort the cache is bypassed entirely.
        /// </summary>
        bool TryGetCachedValue(IRowData rowData, string fieldName, out object value) {
            if(sortTransactionCount <= 0) {
                value = null;
                return false;
            } else {
                Dictionary<int, object> dictionary;
                if(!valuesCache.TryGetValue(fieldName, out dictionary)) {
                    value = null;
                    return false;
                }
                return dictionary.TryGetValue(rowData.RowHandle, out value);
            }
        }
        void SaveCachedValue(IRowData rowData, string fieldName, object value) {
            if(sortTransactionCount <= 0)
                return;
            // Writes are made under a lock on valuesCache.
            lock(valuesCache) {
                Dictionary<int, object> dictionary;
                if(!valuesCache.TryGetValue(fieldName, out dictionary)) { 
                    dictionary = new Dictionary<int, object>();                    
                    valuesCache.Add(fieldName, dictionary);
                }
                dictionary[rowData.RowHandle] = value;
            }
        }
        /// <summary>
        /// Outside a sort there is nothing to clear, since EndSort empties the cache when the count
        /// drops to zero.
        /// </summary>
        void ResetValuesCache() {
            if(sortTransactionCount <= 0)
                return;
            valuesCache.Clear();
        }

        /// <summary>
        /// Nesting depth of BeginSort calls; caching is active while it is above zero.
        /// </summary>
        int sortTransactionCount;
        public void BeginSort() {
            sortTransactionCount++;
        }
        /// <summary>
        /// Nested sorts share one cache: after BeginSort twice and EndSort once the count is 1 and
        /// the cache is kept, and the second EndSort clears it.
        /// </summary>
        public void EndSort() {
            if(--sortTransactionCount == 0)
                valuesCache.Clear();
        }

        /// <summary>
        /// Fills values[i] with the value of rowHandles[i], so values must be at least as long as
        /// rowHandles. Unbound fields use their getter; bound fields use the formatted value when
        /// the visitor sorts by DisplayText, and the typed field value otherwise.
        /// </summary>
        public void PopulateColumnValues<T>(int[] rowHandles, string fieldName, T[] values, IFieldValueVisitor fieldValueVisitor) {
            var unboundField = TryGetUnboundField(fieldName);
            if(unboundField != null)
                PopulateUnboundColumnValues(unboundField, rowHandles, values);
            else
                PopulateBoundColumnValues(rowHandles, fieldName, values, fieldValueVisitor);
        }
        void PopulateUnboundColumnValues<T>(Func<IRowData, object> unboundField, int[] rowHandles, T[] values) {
            IRowData row = null;            
            for(var i = 0; i < rowHandles.Length; i++) {
                // The row object from the previous iteration is passed back for reuse, so one
                // wrapper normally serves the whole loop.
                row = GetRow(rowHandles[i], row);
                values[i] = (T)unboundField(row);
            }
        }
        void PopulateBoundColumnValues<T>(int[] rowHandles, string fieldName, T[] values, IFieldValueVisitor fieldValueVisitor) {
            IRowData row = null;            
            if((fieldValueVisitor != null) && (fieldValueVisitor.ActualSortMode == DevExpress.Data.ColumnSortMode.DisplayText)) {
                for(var i = 0; i < rowHandles.Length; i++) {
                    row = GetRow(rowHandles[i], row);
                    values[i] = (T)fieldValueVisitor.GetFormattedFieldValue(row);
                }
            }
            else {
                for(var i = 0; i < rowHandles.Length; i++) {
                    row = GetRow(rowHandles[i], row);
                    values[i] = row.GetFieldValueGeneric<T>(fieldName);
                }
            }
        }
    }
}
