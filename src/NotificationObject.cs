/*
 * Raises PropertyChanged under the given name, and does nothing when there are no subscribers.
 * Also declares the contract for customizing a cell's displayed value.
 */
using System.ComponentModel;

namespace DevExpress.Mobile.DataGrid {
    public class NotificationObject : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName) {
            if(PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    public interface ICustomCellTextProvider {
        bool CanCustomize { get; }
        object Customize(object value, string displayText, int rowHandle, string fieldName);
    }
}
