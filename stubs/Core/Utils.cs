// Stand-in for the outside DevExpress.Utils ordered-insertion helpers.
using System.Collections.Generic;

namespace DevExpress.Utils {
    public abstract class BpatInsertionComparer<T> : IComparer<T> {
        public abstract int Compare(T x, T y);
    }

    public static class ListExtensions {
        public static void AddWithReorder<T>(this List<T> list, T item, BpatInsertionComparer<T> comparer) {
            int index = list.Count;
            while(index > 0 && comparer.Compare(list[index - 1], item) > 0)
                index--;
            list.Insert(index, item);
        }
    }
}
