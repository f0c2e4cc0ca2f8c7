/*
 * Command that writes a value into a grid column's auto-filter, gated by whether the column allows
 * auto-filtering and by input timing.
 */
using System;
using System.Windows.Input;
namespace DevExpress.Mobile.DataGrid {
    public class ApplyAutoFilterCommand :ICommand {
        public event EventHandler CanExecuteChanged;
        void RaiseCanExecuteChanged() {
            if(CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
        }
        GridColumn column;
        public ApplyAutoFilterCommand(GridColumn column) {
            this.column = column;
        }
        public bool CanExecute(object isComplete){
            // Because of short-circuiting, isComplete is cast to bool only when
            // ImmediateUpdateAutoFilter is false.
            return column.AllowAutoFilter && (column.ImmediateUpdateAutoFilter || (bool)isComplete);
        }
        public void Execute(object value) {
            // An empty string is stored as null rather than as a filter value.
            column.AutoFilterValue = object.Equals(value, string.Empty) ? null : value;
        }
    }
}
