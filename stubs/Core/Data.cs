// Stand-in for the outside DevExpress.Data sort/filter enums and the comparer of mixed-type values.
using System;
using System.Globalization;

namespace DevExpress.Data {
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum ColumnSortMode { Default, Value, DisplayText }
    public enum AutoFilterCondition { Default, Contains, BeginsWith, Equals, Like }
    public enum ColumnFilterMode { Value, DisplayText }

    public class ValueComparer {
        public new bool Equals(object x, object y) {
            return Compare(x, y) == 0;
        }
        public int Compare(object x, object y) {
            if(ReferenceEquals(x, y))
                return 0;
            if(x == null || x is DBNull)
                return y == null || y is DBNull ? 0 : -1;
            if(y == null || y is DBNull)
                return 1;
            if(IsNumber(x) && y is string)
                return CompareNumberToString(x, (string)y);
            if(x is string && IsNumber(y))
                return -CompareNumberToString(y, (string)x);
            if(x.GetType() == y.GetType() && x is IComparable)
                return ((IComparable)x).CompareTo(y);
            if(IsNumber(x) && IsNumber(y))
                return CompareNumbers(x, y);
            return string.Compare(x.ToString(), y.ToString(), StringComparison.OrdinalIgnoreCase);
        }
        static bool IsNumber(object value) {
            if(value is Enum)
                return false;
            TypeCode code = Convert.GetTypeCode(value);
            return code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }
        static int CompareNumbers(object x, object y) {
            try {
                return Convert.ToDecimal(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(y, CultureInfo.InvariantCulture));
            } catch(OverflowException) {
                return Convert.ToDouble(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(y, CultureInfo.InvariantCulture));
            }
        }
        static int CompareNumberToString(object number, string text) {
            decimal d;
            if(decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return CompareNumbers(number, d);
            double v;
            if(double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                return CompareNumbers(number, v);
            return string.Compare(Convert.ToString(number, CultureInfo.InvariantCulture), text, StringComparison.OrdinalIgnoreCase);
        }
    }
}
