/*
 * Describes conditional formats for cells or rows and works out, cell by cell, whether each one
 * applies. The calculator points its RowFormatInfoProvider at the cell's row. A FormatCondition
 * compares the field value with Value1 and Value2, each either a constant, a "[Field]" reference
 * or a cached total summary. An ExpressionConditionBase is parsed by a regex into one binary
 * comparison. Both kinds are decided in Fits with the provider's ValueComparer. Cached summaries
 * last until Reset, and ConditionalFormatApplicator then copies the colors and font attributes
 * that are set onto the cell.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Mobile.Core.ConditionalFormatting.Native;
using DevExpress.Mobile.DataGrid.Internal;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid {
    public enum ConditionOperator { Equal, NotEqual, Greater, GreaterOrEqual, Less, LessOrEqual, Between }

    /// <summary>
    /// A format for the cells of FieldName (of the whole row with ApplyToRow) where the condition fits.
    /// Color.Default and a null FontAttributes leave the cell's own look.
    /// </summary>
    public abstract class FormatConditionBase {
        public string FieldName { get; set; }
        public bool ApplyToRow { get; set; }
        public Color BackgroundColor { get; set; } = Color.Default;
        public Color TextColor { get; set; } = Color.Default;
        public FontAttributes? FontAttributes { get; set; }
    }
    /// <summary>
    /// Compares the FieldName value with Value1 (and Value2 for Between). A value written "[Field]" is read
    /// from that field of the row; with SummaryType set, Value1 is that total summary of FieldName.
    /// </summary>
    public class FormatCondition : FormatConditionBase {
        public ConditionOperator Operator { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }
        public ConditionalFormatSummaryType? SummaryType { get; set; }
    }
    /// <summary>
    /// Expression: two operands, each a [Field], a number or a 'quoted' string, with one of = &lt;&gt; &gt; &gt;= &lt; &lt;=
    /// between them, e.g. "[Price] > [Cost]".
    /// </summary>
    public class ExpressionConditionBase : FormatConditionBase {
        public string Expression { get; set; }
    }
    public class FormatConditionCollection : ObservableCollection<FormatConditionBase> {
        public IList<FormatConditionBase> this[string fieldName] {
            // Returns a new list on each read, holding only the cell-level conditions of that
            // field; conditions with ApplyToRow set are left out.
            get { return this.Where(c => c.FieldName == fieldName && !c.ApplyToRow).ToList(); }
        }
    }
}
namespace DevExpress.Mobile.DataGrid.Internal {
    public class ConditionalFormatConditionCalculator {
        /// <summary>
        /// The order matches the first six ConditionOperator members, so Array.IndexOf maps a token
        /// to the enum. For example, "&gt;=" is at index 3, which is GreaterOrEqual.
        /// </summary>
        static readonly string[] operators = { "=", "<>", ">", ">=", "<", "<=" };
        /// <summary>
        /// One operand with optional surrounding whitespace: a [bracketed] field, a 'single-quoted'
        /// string, or a run of characters with no whitespace and no &lt;, &gt; or =.
        /// </summary>
        const string Operand = @"\s*(\[[^\]]*\]|'[^']*'|[^\s<>=]+)\s*";
        /// <summary>
        /// The two-character operators are tried before "=", "&gt;" and "&lt;". For example,
        /// "[Price] &gt;= 10" gives groups "[Price]", "&gt;=" and "10".
        /// </summary>
        static readonly Regex expressionRegex = new Regex("^" + Operand + "(<>|>=|<=|=|>|<)" + Operand + "$");

        readonly RowFormatInfoProvider provider;
        /// <summary>
        /// Keyed by field name, "|" and the summary type name. An entry is computed once and reused
        /// until Reset.
        /// </summary>
        readonly Dictionary<string, object> summaries = new Dictionary<string, object>();

        public ConditionalFormatConditionCalculator(GridControl control) {
            provider = new RowFormatInfoProvider(control);
        }
        public void Reset() {
            summaries.Clear();
            provider.RowHandle = -1;
        }
        public bool Calculate(FormatConditionBase condition, CellView cell) {
            // Set first, so every GetCellValue call below reads this cell's row.
            provider.RowHandle = cell.CellData.Index.RowHandle;
            FormatCondition formatCondition = condition as FormatCondition;
            if(formatCondition != null) {
                // When SummaryType is set, Value1 is ignored and the total summary of FieldName is
                // used instead.
                object value1 = formatCondition.SummaryType.HasValue ? GetSummary(formatCondition.FieldName, formatCondition.SummaryType.Value) : ReadOperand(formatCondition.Value1);
                return Fits(provider.GetCellValue(formatCondition.FieldName), formatCondition.Operator, value1, ReadOperand(formatCondition.Value2));
            }
            // A null expression is matched as an empty string, fails the regex, and so never fits.
            // A condition that is not a FormatCondition is cast here and must be an
            // ExpressionConditionBase.
            Match match = expressionRegex.Match(((ExpressionConditionBase)condition).Expression ?? string.Empty);
            if(!match.Success)
                return false;
            // An unquoted number stays a string, such as "10", so how it compares is left to
            // ValueComparer. The regex never yields Between, so value2 is null.
            return Fits(ReadToken(match.Groups[1].Value), (ConditionOperator)Array.IndexOf(operators, match.Groups[2].Value), ReadToken(match.Groups[3].Value), null);
        }
        bool Fits(object value, ConditionOperator op, object value1, object value2) {
            // One comparison covers every operator but Between. Between, in the default branch, is
            // inclusive at both ends: with Value1 10 and Value2 20, a value of 20 fits.
            int result = provider.ValueComparer.Compare(value, value1);
            switch(op) {
                case ConditionOperator.Equal: return result == 0;
                case ConditionOperator.NotEqual: return result != 0;
                case ConditionOperator.Greater: return result > 0;
                case ConditionOperator.GreaterOrEqual: return result >= 0;
                case ConditionOperator.Less: return result < 0;
                case ConditionOperator.LessOrEqual: return result <= 0;
                default: return result >= 0 && provider.ValueComparer.Compare(value, value2) <= 0;
            }
        }
        object ReadToken(string token) {
            // Trim strips every leading and trailing quote, so "'abc'" becomes "abc". Unquoted
            // tokens go through ReadOperand.
            return token.StartsWith("'") ? token.Trim('\'') : ReadOperand(token);
        }
        object ReadOperand(object operand) {
            string text = operand as string;
            // "[Cost]" becomes the Cost value of the current row. Non-string operands and plain
            // strings are returned unchanged.
            if(text != null && text.StartsWith("[") && text.EndsWith("]"))
                return provider.GetCellValue(text.Substring(1, text.Length - 2));
            return operand;
        }
        object GetSummary(string fieldName, ConditionalFormatSummaryType type) {
            object value;
            string key = fieldName + "|" + type;
            if(!summaries.TryGetValue(key, out value))
                summaries[key] = value = provider.GetTotalSummaryValue(fieldName, type);
            return value;
        }
    }
    public class ConditionalFormatApplicator {
        public ConditionalFormatApplicator(GridControl control) {
        }
        public void Apply(FormatConditionBase condition, CellView cell) {
            // Color.Default means not set. Only settings that are set overwrite the cell, so a
            // later condition overrides an earlier one only for the settings it has.
            if(condition.BackgroundColor != Color.Default)
                cell.BackgroundColor = condition.BackgroundColor;
            if(condition.TextColor != Color.Default)
                cell.Editor.FontColor = condition.TextColor;
            // Font attributes take effect only when the cell's editor is a Label.
            Label label = cell.Editor.Editor as Label;
            if(condition.FontAttributes.HasValue && label != null)
                label.FontAttributes = condition.FontAttributes.Value;
        }
    }
    public class ConditionalFormatFontAttributesUsageCalculator {
        public bool Calculate(FormatConditionBase condition) {
            // True for any condition with FontAttributes set, whatever its other settings.
            return condition.FontAttributes.HasValue;
        }
    }
}
