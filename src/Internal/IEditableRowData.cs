/*
 * Defines a row wrapper that routes field reads and writes to unbound-column delegates from
 * UnboundColumnsDataSource before falling back to the inner row. It also defines the editable-row
 * interface and the event arguments that a handler fills to supply those delegates.
 */
namespace DevExpress.Mobile.DataGrid.Internal {
    /// <summary>
    /// A handler reads FieldName and fills Function for reads or Setter for writes; if it leaves
    /// one unset, the data source uses a fallback delegate.
    /// </summary>
    public class CreateUnboundFieldFunctionEventArgs : System.EventArgs {
        public string FieldName { get; set; }
        public System.Func<IRowData, object> Function { get; set; }
        public System.Action<IRowData, object> Setter { get; set; }

    }
    public class GridRowData : IEditableRowData {
        readonly UnboundColumnsDataSource dataSource;
        public GridRowData(UnboundColumnsDataSource dataSource) {
            this.dataSource = dataSource;
        }
        public IRowData InnerRowData { get; set; }
        /// <summary>
        /// A registered unbound field always gets a non-null setter, so its writes never reach the
        /// inner row; a bound field's value is dropped when the inner row is not editable.
        /// </summary>
        public void SetFieldValue(string fieldName, object value) {
            var unboundSetter = dataSource.TryGetUnboundFieldSetter(fieldName);
            if(unboundSetter != null) {
                unboundSetter(InnerRowData, value);
                return;
            }

            var rowData = InnerRowData as IEditableRowData;
            if(rowData != null)
                rowData.SetFieldValue(fieldName, value);
        }
        #region #RowDataMembers
        public int RowHandle {
            get { return InnerRowData.RowHandle; }
            set { InnerRowData.RowHandle = value; }
        }
        public object DataObject { get { return InnerRowData.DataObject; } }
        /// <summary>
        /// An unbound field returns its computed value, which is cached during a sort; every other
        /// field is read from the inner row.
        /// </summary>
        public object GetFieldValue(string fieldName) {
            object value;
            if(dataSource.TryGetUnboundFieldValue(InnerRowData, fieldName, out value))
                return value;

            return InnerRowData.GetFieldValue(fieldName);
        }
        /// <summary>
        /// The unbound value is cast from object to T.
        /// </summary>
        public T GetFieldValueGeneric<T>(string fieldName) {
            object value;
            if(dataSource.TryGetUnboundFieldValue(InnerRowData, fieldName, out value))
                return (T)value;

            return InnerRowData.GetFieldValueGeneric<T>(fieldName);
        }
        #endregion
    }
}
namespace DevExpress.Mobile.DataGrid.Internal {
    public interface IEditableRowData : IRowData {
        void SetFieldValue(string fieldName, object value);
    }
    public delegate void CreateUnboundFieldFunctionEventHandler(object sender, CreateUnboundFieldFunctionEventArgs e);
}
