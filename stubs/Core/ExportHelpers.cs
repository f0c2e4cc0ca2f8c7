// Stand-in for the outside DevExpress.XtraExport.Helpers export interfaces and a plain-text exporter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DevExpress.XtraExport.Helpers {
    public class FormatSettings {
        public string FormatString { get; set; }
    }
    public interface IRowBase {
        int DataSourceRowIndex { get; }
        FormatSettings FormatSettings { get; }
        int GetRowLevel();
        bool IsGroupRow { get; }
    }
    public interface IGroupRow<TRow> : IRowBase where TRow : IRowBase {
        IEnumerable<TRow> GetAllRows();
        bool IsCollapsed { get; }
        string GetGroupRowHeader();
    }
    public enum SummaryItemType { None, Sum, Min, Max, Count, Average, Custom }
    public interface ISummaryItemEx {
        string DisplayFormat { get; set; }
        string FieldName { get; }
        SummaryItemType SummaryType { get; }
        object SummaryValue { get; }
        string ShowInColumnFooterName { get; }
        object GetSummaryValueByGroupId(int groupId);
    }
    /// <summary>
    /// Writes CSV: the captions, each row (a group row as its header, its rows and its summaries),
    /// then the total summaries, each summary under the column its ShowInColumnFooterName names.
    /// The caller gives a data row's cell text by column index and a group row's id.
    /// </summary>
    public class CsvExporter<TRow> where TRow : IRowBase {
        readonly TextWriter writer;
        readonly IList<string> captions;
        readonly Func<TRow, int, string> getCellText;
        readonly Func<TRow, int> getGroupId;
        public CsvExporter(TextWriter writer, IList<string> captions, Func<TRow, int, string> getCellText, Func<TRow, int> getGroupId) {
            this.writer = writer;
            this.captions = captions;
            this.getCellText = getCellText;
            this.getGroupId = getGroupId;
        }
        public void Export(IEnumerable<TRow> rows, IList<ISummaryItemEx> groupSummaries, IList<ISummaryItemEx> totalSummaries) {
            WriteLine(captions);
            WriteRows(rows, groupSummaries);
            WriteSummaries(totalSummaries, item => item.SummaryValue);
        }
        void WriteRows(IEnumerable<TRow> rows, IList<ISummaryItemEx> groupSummaries) {
            foreach(TRow row in rows) {
                IGroupRow<TRow> group = row as IGroupRow<TRow>;
                if(group == null) {
                    WriteLine(captions.Select((caption, i) => getCellText(row, i)));
                    continue;
                }
                WriteLine(new[] { group.GetGroupRowHeader() });
                WriteRows(group.GetAllRows(), groupSummaries);
                WriteSummaries(groupSummaries, item => item.GetSummaryValueByGroupId(getGroupId(row)));
            }
        }
        void WriteSummaries(IList<ISummaryItemEx> items, Func<ISummaryItemEx, object> getValue) {
            if(items.Count == 0)
                return;
            WriteLine(captions.Select(caption => string.Join(" ", items.Where(item => item.ShowInColumnFooterName == caption)
                .Select(item => string.IsNullOrEmpty(item.DisplayFormat) ? item.SummaryType + "=" + getValue(item) : string.Format(item.DisplayFormat, getValue(item))))));
        }
        void WriteLine(IEnumerable<string> fields) {
            writer.WriteLine(string.Join(",", fields.Select(field => field.IndexOfAny(new[] { ',', '"' }) < 0 ? field : "\"" + field.Replace("\"", "\"\"") + "\"")));
        }
    }
}
