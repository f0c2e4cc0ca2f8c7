// Stand-in for the outside DevExpress.Mobile.Core observable string-keyed dictionary whose keys can be binding indexer keys.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.Mobile.Core {
    public class ObservableDictionaryMaskingDot<T> : IEnumerable<KeyValuePair<string, T>>, INotifyPropertyChanged {
        const string DotToken = "_dot_";
        readonly Dictionary<string, T> items = new Dictionary<string, T>();

        public event PropertyChangedEventHandler PropertyChanged;

        public T this[string key] {
            get {
                T value;
                return key != null && items.TryGetValue(key, out value) ? value : default(T);
            }
            set {
                items[key] = value;
                RaisePropertyChanged("Item[" + key + "]");
                RaisePropertyChanged("Item");
            }
        }
        public bool ContainsKey(string key) {
            return key != null && items.ContainsKey(key);
        }
        public static string MaskDotInKey(string key) {
            return key == null ? null : key.Replace(".", DotToken);
        }
        public static string UnMaskDotInKey(string key) {
            return key == null ? null : key.Replace(DotToken, ".");
        }
        public IEnumerator<KeyValuePair<string, T>> GetEnumerator() {
            return items.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        void RaisePropertyChanged(string name) {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(name);
            if(PropertyChanged != null) PropertyChanged(this, e);
        }
    }
}
