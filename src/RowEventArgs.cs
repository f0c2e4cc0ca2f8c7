/*
 * Defines event argument types for row-level grid events, each carrying a row handle. One adds an
 * Allow flag, one adds the tapped field name, and a double-tap variant extends the tap arguments
 * with a Handled flag that starts false.
 */
using System;

namespace DevExpress.Mobile.DataGrid {
    public class RowEventArgs : EventArgs {
        public RowEventArgs(int rowHandle) {
            this.RowHandle = rowHandle;
        }
        public int RowHandle {
            get;
            protected set;
        }
    }
    public class RowAllowEventArgs : RowEventArgs {
        public RowAllowEventArgs(int rowHandle) : 
            base(rowHandle) {
            // Allow starts true, so a handler must set it to false to refuse the action on this
            // row.
            Allow = true;
        }
        public bool Allow {
            get;
            set;
        }
    }
    public class RowTapEventArgs : RowEventArgs {
        public RowTapEventArgs(int rowHandle, string fieldName) :
            base(rowHandle) {
            this.FieldName = fieldName;
        }
        public string FieldName {
            get;
            protected set;
        }
    }
    public class RowDoubleTapEventArgs : RowTapEventArgs {
        public RowDoubleTapEventArgs(int rowHandle, string fieldName) : base(rowHandle, fieldName)  {
            this.FieldName = fieldName;
            Handled = false;
        }
        public bool Handled {
            get;
            set;
        }
    }
}
