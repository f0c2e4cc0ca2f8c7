/*
 * Keeps the grid's shown row order. Refresh filters the source through each column's filter row
 * and sorts by an optional group key followed by the Comparer chain. It stores the result as an
 * array of source list indices and cuts that array into runs of equal group keys. Source row
 * changes, column filter changes, edits to either summary collection, and sets of Comparer or
 * GroupBy all call Refresh, which raises Changed at the end. Collapsing a group raises Changed
 * without recomputing. Row handles index the sorted array, group handles are negative, and visible
 * indices interleave the two by walking the groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DevExpress.Data;
using DevExpress.Mobile.Core.ConditionalFormatting.Native;

namespace DevExpress.Mobile.DataGrid.Internal {
    public interface IFieldValueVisitor {
        DevExpress.Data.ColumnSortMode ActualSortMode { get; }
        object GetFormattedFieldValue(IRowData row);
    }
    public interface IGridDataSourceSupportSortCache {
        void BeginSort();
        void EndSort();
        /// <summary>
        /// Refresh calls this between BeginSort and EndSort with the list indices of the filtered
        /// rows, and expects values[k] to be the key of the k-th one.
        /// </summary>
        void PopulateColumnValues<T>(int[] rowHandles, string fieldName, T[] values, IFieldValueVisitor fieldValueVisitor);
    }
    public interface ISortGroupDataSettings {
        PropertyInfo GetPropertyAccessor(string fieldName);
        SortDescriptor<IRowData> Comparer { get; set; }
        GroupDescriptor<IRowData> GroupBy { get; set; }
    }
    /// <summary>
    /// One sort key: a field read through its visitor, ascending or descending. ThenBy chains the
    /// keys that break ties.
    /// </summary>
    public class SortDescriptor<T> {
        public SortDescriptor(string fieldName, bool descending, IFieldValueVisitor fieldValueVisitor) {
            FieldName = fieldName;
            Descending = descending;
            FieldValueVisitor = fieldValueVisitor;
        }
        public string FieldName { get; private set; }
        public bool Descending { get; private set; }
        public IFieldValueVisitor FieldValueVisitor { get; private set; }
        public SortDescriptor<T> Next { get; private set; }
        /// <summary>
        /// Returns a new head whose chain has next appended at the end. Each node on the way is
        /// copied, so the receiver's chain is unchanged. For example, a.ThenBy(b).ThenBy(c) gives
        /// a, b, c, while a still has no Next.
        /// </summary>
        public SortDescriptor<T> ThenBy(SortDescriptor<T> next) {
            return new SortDescriptor<T>(FieldName, Descending, FieldValueVisitor) { Next = Next == null ? next : Next.ThenBy(next) };
        }
    }
    /// <summary>
    /// Groups rows by the field's value (or its shown text), groups ordered as the sort key says.
    /// </summary>
    public class GroupDescriptor<T> : SortDescriptor<T> {
        /// <summary>
        /// Refresh puts this key ahead of every sort key, so it orders the groups, and Descending
        /// reverses that order.
        /// </summary>
        public GroupDescriptor(string fieldName, bool descending, IFieldValueVisitor fieldValueVisitor)
            : base(fieldName, descending, fieldValueVisitor) {
        }
    }
    public class InnerGroupInfo : IGroupInfo {
        public string FieldName { get; internal set; }
        public object Value { get; internal set; }
        public IList<GridColumnSummary> Summaries { get; internal set; }
        /// <summary>
        /// Row handle of the group's first data row.
        /// </summary>
        public int FirstRowIndex { get; internal set; }
        /// <summary>
        /// Row handles FirstRowIndex through FirstRowIndex + RowCount - 1 belong to the group.
        /// </summary>
        public int RowCount { get; internal set; }
        /// <summary>
        /// Refresh builds new group objects, so a collapsed state lasts only until the next
        /// Refresh.
        /// </summary>
        public bool IsCollapsed { get; set; }
    }
    /// <summary>
    /// Orders, groups and filters the rows of a source. Data row handles run 0..RowCount-1 in shown
    /// order; group row handles are -1, -2, ... for groups 0, 1, ...
    /// </summary>
    public class GridDataController : ISortGroupDataSettings {
        readonly ObservableCollection<GridColumnSummary> totalSummaries = new ObservableCollection<GridColumnSummary>();
        readonly ObservableCollection<GridColumnSummary> groupSummaries = new ObservableCollection<GridColumnSummary>();
        readonly ValueComparer valueComparer = new ValueComparer();
        UnboundColumnsDataSource dataSource;
        GridColumnCollection columns;
        SortDescriptor<IRowData> comparer;
        GroupDescriptor<IRowData> groupBy;
        /// <summary>
        /// Source list indices in shown order: rows[rowHandle] is the list index of that data row.
        /// </summary>
        int[] rows = new int[0];
        /// <summary>
        /// Null without GroupBy; otherwise contiguous runs over rows, in order.
        /// </summary>
        List<InnerGroupInfo> groups;
        public GridDataController() {
            totalSummaries.CollectionChanged += (s, e) => Refresh();
            groupSummaries.CollectionChanged += (s, e) => Refresh();
        }
        public UnboundColumnsDataSource DataSource {
            get { return dataSource; }
            // Each set subscribes to the new source's row changes, so edits in the source refilter
            // and resort.
            set {
                dataSource = value;
                ((IGridDataSource)dataSource).RowCollectionChanged += (s, e) => Refresh();
            }
        }
        public GridColumnCollection Columns {
            get { return columns; }
            set {
                columns = value;
                columns.ColumnPropertyChanged += (s, e) => {
                    if(e.PropertyName == "AutoFilterValue" || e.PropertyName == "AutoFilterCondition" || e.PropertyName == "ColumnFilterMode")
                        Refresh();
                };
            }
        }
        public ObservableCollection<GridColumnSummary> TotalSummaries { get { return totalSummaries; } }
        public ObservableCollection<GridColumnSummary> GroupSummaries { get { return groupSummaries; } }
        public SortDescriptor<IRowData> Comparer { get { return comparer; } set { comparer = value; Refresh(); } }
        public GroupDescriptor<IRowData> GroupBy { get { return groupBy; } set { groupBy = value; Refresh(); } }
        public event EventHandler Changed;
        public event EventHandler<CustomSummaryEventArgs> CustomSummary;
        /// <summary>
        /// Follows a dotted path one property at a time: for "Address.City" it finds Address on the
        /// item type, then City on Address's type. A missing step makes every later step null, so
        /// the result is null. A source that isn't a ListGridDataSourceBase also gives null.
        /// </summary>
        public PropertyInfo GetPropertyAccessor(string fieldName) {
            ListGridDataSourceBase source = DataSource.DataSource as ListGridDataSourceBase;
            Type type = source == null ? null : source.ItemType;
            PropertyInfo property = null;
            foreach(string name in (fieldName ?? string.Empty).Split('.')) {
                property = type == null ? null : type.GetRuntimeProperty(name);
                type = property == null ? null : property.PropertyType;
            }
            return property;
        }
        /// <summary>
        /// Data rows that pass the filters.
        /// </summary>
        public int RowCount { get { return rows.Length; } }
        public int GroupCount { get { return groups == null ? 0 : groups.Count; } }
        /// <summary>
        /// Rows shown: group rows, and the data rows of expanded groups (all data rows without grouping).
        /// </summary>
        public int VisibleRowCount { get { return groups == null ? rows.Length : groups.Sum(g => g.IsCollapsed ? 1 : 1 + g.RowCount); } }
        /// <summary>
        /// Example, with an expanded group 0 of 3 rows and a group 1 of 2 rows: index 0 is handle
        /// -1, indices 1 to 3 are handles 0 to 2, index 4 is handle -2 and index 5 is handle 3. An
        /// index past the end gives int.MinValue.
        /// </summary>
        public int GetRowHandleByVisibleIndex(int visibleIndex) {
            if(groups == null)
                return visibleIndex;
            for(int g = 0; g < groups.Count; g++) {
                if(visibleIndex == 0)
                    return -(g + 1);
                visibleIndex--;
                if(groups[g].IsCollapsed)
                    continue;
                if(visibleIndex < groups[g].RowCount)
                    return groups[g].FirstRowIndex + visibleIndex;
                visibleIndex -= groups[g].RowCount;
            }
            return int.MinValue;
        }
        /// <summary>
        /// This is the inverse of GetRowHandleByVisibleIndex. With the example there, handle 4 (the
        /// second row of group 1) gives 3 + 1 + 1 + 1 = 6. A row in a collapsed group, or an
        /// unknown handle, gives -1.
        /// </summary>
        public int GetVisibleIndex(int rowHandle) {
            if(groups == null)
                return rowHandle;
            int visibleIndex = 0;
            for(int g = 0; g < groups.Count; g++) {
                if(rowHandle == -(g + 1))
                    return visibleIndex;
                int index = rowHandle - groups[g].FirstRowIndex;
                if(index >= 0 && index < groups[g].RowCount)
                    return groups[g].IsCollapsed ? -1 : visibleIndex + 1 + index;
                visibleIndex += groups[g].IsCollapsed ? 1 : 1 + groups[g].RowCount;
            }
            return -1;
        }
        public static bool IsGroupRowHandle(int rowHandle) {
            // int.MinValue marks "no row" from GetRowHandleByVisibleIndex, so it doesn't count as
            // a group handle.
            return rowHandle < 0 && rowHandle != int.MinValue;
        }
        /// <summary>
        /// Group handles and out-of-range handles give -1.
        /// </summary>
        public int GetListIndex(int rowHandle) { return rowHandle >= 0 && rowHandle < rows.Length ? rows[rowHandle] : -1; }
        public IRowData GetRowByHandle(int rowHandle, IRowData reuseRow) {
            int listIndex = GetListIndex(rowHandle);
            return listIndex < 0 ? null : GetRow(listIndex, reuseRow);
        }
        public IRowData GetRow(int listIndex, IRowData reuseRow) { return DataSource.GetRow(listIndex, reuseRow); }
        public InnerGroupInfo GetGroupInfo(int groupRowHandle) {
            // Handle -1 is group 0. A data handle makes g negative, but IsGroupRowHandle rejects
            // it before groups is read. A handle out of range gives null.
            int g = -groupRowHandle - 1;
            return IsGroupRowHandle(groupRowHandle) && g < GroupCount ? groups[g] : null;
        }
        public void SetGroupCollapsed(int groupRowHandle, bool collapsed) {
            // A handle that isn't a current group gives null here and throws. Changed is raised
            // without Refresh, since only the visible mapping changes.
            GetGroupInfo(groupRowHandle).IsCollapsed = collapsed;
            RaiseChanged();
        }
        public object GetTotalSummaryValue(string fieldName, ConditionalFormatSummaryType summaryType) {
            // The enum is mapped by member name, so the ConditionalFormatSummaryType name must
            // also exist in SummaryType, or Enum.Parse throws. The value covers all filtered rows
            // and ignores groups.
            return CalculateSummary(fieldName, (SummaryType)Enum.Parse(typeof(SummaryType), summaryType.ToString()), rows, null);
        }
        public IEditableRowData CreateNewRow() { return DataSource.CreateNewRow(); }
        public int AddNewRow(IEditableRowData rowData) {
            int listIndex = DataSource.AddNewRow(rowData);
            Refresh();
            // Gives the new row's handle after refiltering and resorting, or -1 when the filters
            // hide the row.
            return Array.IndexOf(rows, listIndex);
        }
        public void DeleteRow(int rowHandle) {
            DataSource.DeleteRow(GetListIndex(rowHandle));
            Refresh();
        }
        /// <summary>
        /// Filters, sorts and groups the rows again, then raises Changed.
        /// </summary>
        public void Refresh() {
            // Refresh reads both DataSource and Columns, so both must be set before anything
            // triggers it.
            List<int> list = new List<int>();
            IRowData row = null;
            for(int i = 0; i < DataSource.RowCount; i++) {
                row = DataSource.GetRow(i, row);
                // A row stays only if every column's filter accepts it; with no columns, all rows
                // stay.
                if(Columns.All(column => Fits(column, row)))
                    list.Add(i);
            }
            int[] filtered = list.ToArray();
            List<SortDescriptor<IRowData>> sorts = new List<SortDescriptor<IRowData>>();
            if(GroupBy != null)
                sorts.Add(GroupBy);
            for(SortDescriptor<IRowData> sort = Comparer; sort != null; sort = sort.Next)
                sorts.Add(sort);
            object[][] keys = new object[sorts.Count][];
            DataSource.BeginSort();
            for(int k = 0; k < sorts.Count; k++) {
                keys[k] = new object[filtered.Length];
                // Each key is read once per row up front, indexed by position in filtered, so the
                // comparison below never goes back to the source.
                DataSource.PopulateColumnValues(filtered, sorts[k].FieldName, keys[k], sorts[k].FieldValueVisitor);
            }
            DataSource.EndSort();
            int[] order = Enumerable.Range(0, filtered.Length).ToArray();
            Array.Sort(order, (a, b) => {
                for(int k = 0; k < sorts.Count; k++) {
                    int result = valueComparer.Compare(keys[k][a], keys[k][b]);
                    if(result != 0)
                        return sorts[k].Descending ? -result : result;
                }
                // When all keys are equal, the position breaks the tie, which keeps source order,
                // since Array.Sort alone isn't stable.
                return a.CompareTo(b);
            });
            // rows must be assigned before CreateGroups, which slices it for group summaries.
            rows = order.Select(i => filtered[i]).ToArray();
            // keys[0], taken in sorted order, is the group value of each row handle.
            groups = GroupBy == null ? null : CreateGroups(order.Select(i => keys[0][i]).ToArray());
            foreach(GridColumnSummary summary in totalSummaries)
                Bind(summary, rows, null);
            RaiseChanged();
        }
        /// <summary>
        /// One group per run of equal values in the sorted rows, with its own copy of each group summary.
        /// </summary>
        List<InnerGroupInfo> CreateGroups(object[] values) {
            List<InnerGroupInfo> result = new List<InnerGroupInfo>();
            for(int i = 0; i < values.Length; i++) {
                // The input is sorted by this value, so a new group starts only where the value
                // changes. For example, A, A, B gives A (first 0, count 2) and B (first 2, count
                // 1).
                if(i == 0 || !valueComparer.Equals(values[i - 1], values[i]))
                    result.Add(new InnerGroupInfo { FieldName = GroupBy.FieldName, Value = values[i], FirstRowIndex = i });
                result[result.Count - 1].RowCount++;
            }
            foreach(InnerGroupInfo group in result) {
                // The group's list indices, taken from rows over its handle range.
                int[] groupRows = rows.Skip(group.FirstRowIndex).Take(group.RowCount).ToArray();
                group.Summaries = groupSummaries.Select(item => {
                    // Each group gets fresh copies of the group summary definitions, bound to its
                    // own rows, so one definition yields one value per group.
                    GridColumnSummary summary = new GridColumnSummary { FieldName = item.FieldName, Type = item.Type, DisplayFormat = item.DisplayFormat };
                    Bind(summary, groupRows, group);
                    return summary;
                }).ToList();
            }
            return result;
        }
        void RaiseChanged() {
            if(Changed != null) Changed(this, EventArgs.Empty);
        }
        /// <summary>
        /// Whether the row passes the column's filter row value under its condition and filter mode.
        /// </summary>
        bool Fits(GridColumn column, IRowData row) {
            object filter = column.AutoFilterValue;
            // A null or empty filter value passes every row.
            if(string.IsNullOrEmpty(Convert.ToString(filter)))
                return true;
            AutoFilterCondition condition = column.AutoFilterCondition;
            bool byValue = column.ColumnFilterMode == ColumnFilterMode.Value;
            // Value mode compares the raw field value; any other mode compares the column's
            // formatted text.
            object value = byValue ? row.GetFieldValue(column.FieldName) : column.GetFormattedFieldValue(row);
            // Value equality applies to the Equals condition, and to Default when the raw value is
            // non-null and not a string. Text values under Default fall through to the contains
            // match.
            if(byValue && (condition == AutoFilterCondition.Equals || condition == AutoFilterCondition.Default && value != null && !(value is string))) {
                if(value is DateTime && filter is DateTime)
                    return ((DateTime)value).Date == ((DateTime)filter).Date;
                return valueComparer.Equals(value, filter);
            }
            // Text matching ignores case, and a null value becomes empty text.
            string text = Convert.ToString(value);
            string filterText = Convert.ToString(filter);
            switch(condition) {
                case AutoFilterCondition.BeginsWith:
                    return text.StartsWith(filterText, StringComparison.OrdinalIgnoreCase);
                case AutoFilterCondition.Equals:
                    return string.Equals(text, filterText, StringComparison.OrdinalIgnoreCase);
                case AutoFilterCondition.Like:
                    // Regex.Escape leaves % alone, so each % matches any run of characters and
                    // everything else matches literally. For example, "a%c" matches "abc", "AC"
                    // and "ac".
                    return Regex.IsMatch(text, "^" + Regex.Escape(filterText).Replace("%", ".*") + "$", RegexOptions.IgnoreCase);
                default:
                    // Default, and any other condition, means contains.
                    return text.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
        void Bind(GridColumnSummary summary, int[] listIndices, InnerGroupInfo group) {
            // The closure captures this array, so the summary follows the rows of the Refresh that
            // bound it until it is bound again.
            summary.SetCalculation(() => CalculateSummary(summary.FieldName, summary.Type, listIndices, group));
        }
        object CalculateSummary(string fieldName, SummaryType type, int[] listIndices, InnerGroupInfo group) {
            // Count counts rows with null values included; Custom hands the work to the
            // CustomSummary event.
            if(type == SummaryType.Count)
                return listIndices.Length;
            if(type == SummaryType.Custom)
                return CalculateCustomSummary(fieldName, listIndices, group);
            // Nulls are dropped for every other type, and a new row object is fetched for each
            // index.
            List<object> values = listIndices.Select(i => DataSource.GetRow(i, null).GetFieldValue(fieldName)).Where(v => v != null).ToList();
            if(type == SummaryType.Sum)
                return values.Sum(v => Convert.ToDecimal(v));
            if(values.Count == 0)
                return null;
            switch(type) {
                case SummaryType.Average:
                    return values.Average(v => Convert.ToDecimal(v));
                case SummaryType.Min:
                    // Min and Max use the same comparer as sorting; on a tie the earlier value
                    // wins.
                    return values.Aggregate((a, b) => valueComparer.Compare(a, b) <= 0 ? a : b);
                case SummaryType.Max:
                    return values.Aggregate((a, b) => valueComparer.Compare(a, b) >= 0 ? a : b);
                default:
                    return null;
            }
        }
        object CalculateCustomSummary(string fieldName, int[] listIndices, InnerGroupInfo group) {
            // One args object is raised at Start, then once per row at Calculate, then at
            // Finalize, so a handler can keep its running total in it. GroupInfo is null for total
            // summaries.
            CustomSummaryEventArgs e = new CustomSummaryEventArgs { FieldName = fieldName, GroupInfo = group, SummaryProcess = CustomSummaryProcess.Start };
            RaiseCustomSummary(e);
            e.SummaryProcess = CustomSummaryProcess.Calculate;
            // Setting TotalValueReady stops the per-row calls early, but Finalize still runs.
            for(int i = 0; i < listIndices.Length && !e.TotalValueReady; i++) {
                e.Row = DataSource.GetRow(listIndices[i], null);
                e.FieldValue = e.Row.GetFieldValue(fieldName);
                RaiseCustomSummary(e);
            }
            e.SummaryProcess = CustomSummaryProcess.Finalize;
            RaiseCustomSummary(e);
            // The result is whatever the handlers left in TotalValue.
            return e.TotalValue;
        }
        void RaiseCustomSummary(CustomSummaryEventArgs e) {
            if(CustomSummary != null) CustomSummary(this, e);
        }
    }
}
