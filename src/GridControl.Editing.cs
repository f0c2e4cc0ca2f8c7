using System;
using System.Collections.Generic;
using DevExpress.Mobile.Core;
using DevExpress.Mobile.DataGrid.Internal;

namespace DevExpress.Mobile.DataGrid {
    public partial class GridControl {
        readonly EditRowLayout editRowLayout = new EditRowLayout();
        EditValuesContainer editValues;
        readonly Dictionary<string, object> openedValues = new Dictionary<string, object>();

        /// <summary>
        /// Raised before a row's editor opens; Allow = false keeps it closed.
        /// </summary>
        public event EventHandler<RowAllowEventArgs> RowEditStarting;
        /// <summary>
        /// Raised before a row is deleted; Allow = false keeps it.
        /// </summary>
        public event EventHandler<RowAllowEventArgs> RowDeleting;

        /// <summary>
        /// Opens the edit row over the row, the cell of fieldName focused.
        /// </summary>
        public void ShowEditor(int rowHandle, string fieldName) {
            CloseEditor(false);
            var e = new RowAllowEventArgs(rowHandle);
            if(RowEditStarting != null) RowEditStarting(this, e);
            if(e.Allow)
                OpenEditRow(dataController.GetRowByHandle(rowHandle, null), rowHandle, fieldName, dataController.GetVisibleIndex(rowHandle) * RowHeight);
        }
        /// <summary>
        /// Opens the edit row, at the top, for a new row; CloseEditor(true) adds it.
        /// </summary>
        public void AddNewRow() {
            CloseEditor(false);
            OpenEditRow(dataController.CreateNewRow(), int.MinValue, null, 0);
        }
        /// <summary>
        /// Closes the edit row; with commit the values changed since it opened are written to the
        /// row (a new row is then added), else they are dropped.
        /// </summary>
        public void CloseEditor(bool commit) {
            EditValuesContainer values = editValues;
            if(values == null)
                return;
            editValues = null;
            editRowLayout.Hide();
            if(!commit)
                return;
            var row = (IEditableRowData)values.RowData;
            foreach(KeyValuePair<string, object> pair in values.Values) {
                string fieldName = EditValuesContainer.GetFieldNameByKeyValue(pair.Key);
                if(!Equals(openedValues[pair.Key], pair.Value))
                    row.SetFieldValue(fieldName, pair.Value);
            }
            if(values.IsNewRow)
                dataController.AddNewRow(row);
            dataController.Refresh();
        }
        public void DeleteRow(int rowHandle) {
            var e = new RowAllowEventArgs(rowHandle);
            if(RowDeleting != null) RowDeleting(this, e);
            if(!e.Allow)
                return;
            CloseEditor(false);
            dataController.DeleteRow(rowHandle);
        }
        void OpenEditRow(IRowData row, int rowHandle, string fieldName, double y) {
            editValues = new EditValuesContainer() { RowData = row, IsNewRow = rowHandle == int.MinValue };
            int cellIndex = 0;
            openedValues.Clear();
            for(int i = 0; i < visibleColumns.Count; i++) {
                string field = visibleColumns[i].FieldName;
                string key = ObservableDictionaryMaskingDot<object>.MaskDotInKey(field);
                editValues.Values[key] = openedValues[key] = row.GetFieldValue(field);
                if(field == fieldName)
                    cellIndex = i;
            }
            var provider = new EditRowContentProvider(visibleColumns, editValues, rowHandle, RowHeight, this);
            var editRow = new EditRowContainer(provider, rowHandle, this, cellIndex);
            editRowLayout.Show(editRow, y, RowHeight);
            editRow.TakeInput();
        }
    }
}
