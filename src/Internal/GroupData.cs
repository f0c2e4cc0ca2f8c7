/*
 * Holds one group row's data and builds its summary text from the group's summaries.
 * GenerateGroupSummaryText subscribes to each summary and starts a first calculation, and later
 * SummaryValue changes queue a recalculation on a background dispatcher. Each calculation awaits
 * every summary value in order, formats the non-null ones with the display format and caption of
 * the matching visible column, and publishes the joined text through SummaryText. SummaryText
 * raises PropertyChanged only when the text differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
namespace DevExpress.Mobile.DataGrid.Internal {
    public class GroupData : NotificationObject {
        readonly GridColumnCollection columns;
        readonly IReadOnlyList<GridColumn> visibleColumns;
        public IGroupInfo GroupInfo { get; set; }
        public object Value { get { return GroupInfo.Value; } }
        public string SummaryText {
            get { return summaryText; }
            set {
                if(summaryText != value) {
                    summaryText = value;
                    OnPropertyChanged("SummaryText");
                }
            }
        }
        /// <summary>
        /// Shown until the first calculation finishes.
        /// </summary>
        string summaryText = "(null)";

        public GroupData(IGroupInfo groupInfo, GridColumnCollection columns, IReadOnlyList<GridColumn> visibleColumns) {
            GroupInfo = groupInfo;
            this.columns = columns;
            this.visibleColumns = visibleColumns;
        }
        /// <summary>
        /// Looked up in the full column collection by the group's field name, while format and
        /// caption below come only from visible columns.
        /// </summary>
        public GridColumn Column { get { return columns[GroupInfo.FieldName]; } }
        public void GenerateGroupSummaryText() {
            for(int i = 0; i < GroupInfo.Summaries.Count; i++) {
                GroupInfo.Summaries[i].PropertyChanged += OnSummaryPropertyChanged;
            }
            CalculateSummary();
        }
        async void CalculateSummary() {
            string resultSummaryString = string.Empty;
            for(int i = 0; i < GroupInfo.Summaries.Count; i++) {
                GridColumnSummary summaryInfo = GroupInfo.Summaries[i];
                object summaryValue = null;
                // A failing summary is treated like a null value and is left out of the text.
                try {
                    summaryValue = await summaryInfo.GetSummaryValueAsync();
                }
                catch { }
                if(summaryValue != null) {
                    // Shown summaries are separated by ";"; a null one is left out with its separator.
                    if(resultSummaryString.Length > 0)
                        resultSummaryString += ";";
                    resultSummaryString += DisplayTextHelper.Instance.GetGroupSummaryString(
                        GetDisplayFormatByFieldName(summaryInfo.FieldName),
                        summaryInfo, summaryValue, GetCaptionByFieldName(summaryInfo.FieldName));
                }
            }
            SummaryText = resultSummaryString;
        }
        void OnSummaryPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName == "SummaryValue")
                ActionDispatcher.BackgroudDispatcher.Equeue(() => CalculateSummary());
        }
        /// <summary>
        /// Both lookups scan visible columns and return the first match's value, or an empty string
        /// when no visible column has that field.
        /// </summary>
        string GetDisplayFormatByFieldName(string fieldName) {
            foreach(var column in visibleColumns) {
                if(column.FieldName == fieldName)
                    return column.DisplayFormat;
            }
            return string.Empty;
        }
        string GetCaptionByFieldName(string fieldName) {
            foreach(var column in visibleColumns) {
                if(column.FieldName == fieldName) {
                    return column.Caption;
                }
            }
            return string.Empty;
        }
    }
}
