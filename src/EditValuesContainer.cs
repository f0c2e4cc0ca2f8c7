/*
 * Keeps a grid row's edit values in a dictionary keyed by field names passed through MaskDotInKey,
 * builds indexer binding paths into it, and can tell listeners that every property changed.
 */
using System.ComponentModel;
using DevExpress.Mobile.Core;

namespace DevExpress.Mobile.DataGrid {
	public class EditValuesContainer : INotifyPropertyChanged {
		public bool IsNewRow { get; internal set; }
		public ObservableDictionaryMaskingDot<object> Values { get; internal set; }
		public IRowData RowData { get; internal set; }
		public EditValuesContainer() {
			this.Values = new ObservableDictionaryMaskingDot<object>();
		}
		public static string GetBindingPath(string fieldName) { 
			return string.Format("Values[{0}]", ObservableDictionaryMaskingDot<object>.MaskDotInKey(fieldName));
		}
		internal static string GetFieldNameByKeyValue(string key) {
			return ObservableDictionaryMaskingDot<object>.UnMaskDotInKey(key);
		}
		public void Raise() {
			if(PropertyChanged != null) {
				// An empty property name in PropertyChangedEventArgs signals that all properties
				// changed, so every binding on this object rereads its value.
				PropertyChanged(this, new PropertyChangedEventArgs(""));
			}
		}
		public bool ContainsValueForField(string fieldName) {
			// The field name is masked exactly as in GetBindingPath, so lookups match the keys
			// that bindings write.
			return Values.ContainsKey(ObservableDictionaryMaskingDot<object>.MaskDotInKey(fieldName));
		}
		public event PropertyChangedEventHandler PropertyChanged;
	}
}
