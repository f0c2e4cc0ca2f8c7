using System;
using System.Collections.Generic;
using DevExpress.Mobile.DataGrid.Internal;

namespace DevExpress.Mobile.DataGrid.Utils {
    /// <summary>
    /// Shares a width among items by their wanted widths.
    /// </summary>
    public static class LayoutCalculator {
        /// <summary>
        /// Each item gets its Width scaled so that all of them fill totalWidth, but no less than its MinWidth.
        /// </summary>
        public static void CalculateWidths(IList<ILayoutCalculatorItem> items, double totalWidth) {
            double sum = 0;
            foreach(ILayoutCalculatorItem item in items)
                sum += item.Width;
            foreach(ILayoutCalculatorItem item in items)
                item.ActualWidth = Math.Max(item.MinWidth, sum > 0 && totalWidth > 0 ? item.Width * totalWidth / sum : item.Width);
        }
    }
}
