// Stand-in for the outside DevExpress.Mobile.Core.ConditionalFormatting.Native contract through which format conditions read values.
using DevExpress.Data;

namespace DevExpress.Mobile.Core.ConditionalFormatting.Native {
    public enum ConditionalFormatSummaryType { Average, Sum, Min, Max, Count }

    public interface IFormatInfoProvider {
        ValueComparer ValueComparer { get; }
        object GetCellValue(string fieldName);
        object GetCellValueByListIndex(int listIndex, string fieldName);
        object GetTotalSummaryValue(string fieldName, ConditionalFormatSummaryType summaryType);
    }
}
