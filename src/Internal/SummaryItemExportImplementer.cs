/*
 * Presents a grid column summary through the export library's ISummaryItemEx. At construction it
 * copies the summary's format, field, value and the column caption, and maps the grid's
 * SummaryType to the export SummaryItemType. Group-level values are looked up later, through the
 * grid by group id, by matching against the original summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraExport.Helpers;
namespace DevExpress.Mobile.DataGrid.Internal {
    class SummaryItemExportImplementer : ISummaryItemEx {
        GridControl grid;
        GridColumnSummary gridSummaryItem;
        /// <summary>
        /// The table is built once per type, and the constructor's lookup throws
        /// KeyNotFoundException for any SummaryType not listed here.
        /// </summary>
        static readonly Dictionary<SummaryType, SummaryItemType> typeTable = CreateTypeTable();
        static Dictionary<SummaryType, SummaryItemType> CreateTypeTable() {
            return new Dictionary<SummaryType, SummaryItemType>() { 
                {SummaryType.Sum, SummaryItemType.Sum},
                {SummaryType.None, SummaryItemType.None},
                {SummaryType.Min, SummaryItemType.Min},
                {SummaryType.Max, SummaryItemType.Max},
                {SummaryType.Count, SummaryItemType.Count},
                {SummaryType.Average, SummaryItemType.Average},
                {SummaryType.Custom, SummaryItemType.Custom}
            };
        }
        public SummaryItemExportImplementer(GridColumnSummary item, string columnCaption, GridControl grid) {
            this.grid = grid;
            this.gridSummaryItem = item;
            ShowInColumnFooterName = columnCaption;
            DisplayFormat = gridSummaryItem.DisplayFormat;
            FieldName = gridSummaryItem.FieldName;
            SummaryType = typeTable[gridSummaryItem.Type];
            // The summary value is read once, here, and the property is never refreshed
            // afterwards.
            SummaryValue = gridSummaryItem.SummaryValue;
        }
        /// <summary>
        /// DisplayFormat has a public setter, so reassigning it also changes which group summaries
        /// GetSummaryValueByGroupId matches.
        /// </summary>
        public string DisplayFormat { get; set; }
        public string FieldName { get; private set; }
        public SummaryItemType SummaryType { get; private set; }
        public object SummaryValue { get; private set; }
        public string ShowInColumnFooterName { get; private set; }
        /// <summary>
        /// Searches the group's summaries for one with the same field name, summary type and
        /// display format. Returns null when nothing matches.
        /// </summary>
        public object GetSummaryValueByGroupId(int groupId) {
            foreach(GridColumnSummary summaryItem in grid.GetGroupInfo(groupId).Summaries) {
                // The type is compared using the source item's grid enum rather than the mapped
                // SummaryType, and the format is compared using the current DisplayFormat
                // property; the first match wins.
                if(summaryItem.FieldName == FieldName && summaryItem.Type == gridSummaryItem.Type && summaryItem.DisplayFormat == DisplayFormat)
                    return summaryItem.SummaryValue;
            }
            return null;
        }
    }
}
