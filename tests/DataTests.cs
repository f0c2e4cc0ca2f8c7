/*
 * Tests how the grid's data layer turns sources into rows and keeps derived data current. Grid
 * builds a grid from a source and columns, and Rows joins one field from each row handle in order.
 * Each test then changes the source, a column or a handler and checks the rows, summaries, groups
 * or filters. The tests cover nested field paths, list change notices, unbound columns with a
 * getter and setter, total and group summaries, filter-row conditions and the reuse of filter
 * editors between columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Data;
using DevExpress.Mobile.DataGrid;
using DevExpress.Mobile.DataGrid.Internal;
using DevExpress.XtraExport.Helpers;
using Xunit;

public class DataTests {
    public class Place { public string City { get; set; } }
    public class Item {
        public string Name { get; set; }
        public int Qty { get; set; }
        public decimal Price { get; set; }
        public Place Place { get; set; }
    }
    /// <summary>
    /// Each item's Place.City is "C" plus its name, so nested paths have a known value.
    /// </summary>
    static Item It(string name, int qty, decimal price) { return new Item { Name = name, Qty = qty, Price = price, Place = new Place { City = "C" + name } }; }
    static GridControl Grid(object items, params GridColumn[] columns) {
        DevExpress.Mobile.Forms.Init();
        var grid = new GridControl();
        foreach(GridColumn column in columns)
            grid.Columns.Add(column);
        grid.ItemsSource = items;
        return grid;
    }
    static string Rows(GridControl grid, string fieldName) {
        return string.Join(",", Enumerable.Range(0, grid.DataController.RowCount).Select(h => grid.GetRow(h).GetFieldValue(fieldName)));
    }

    [Fact]
    public void ItemsSourceKindsGiveRows() {
        var grid = Grid(new List<Item> { It("a", 1, 2), It("b", 3, 4) }, new TextColumn { FieldName = "Place.City" });
        Assert.Equal("Ca,Cb", Rows(grid, "Place.City"));
        ((IEditableRowData)grid.GetRow(1)).SetFieldValue("Place.City", "X");
        Assert.Equal("X", grid.GetRow(1).GetFieldValue("Place.City"));
        Assert.Equal(typeof(string), grid.Columns[0].PropertyAccessor.PropertyType);
        // Each assignment replaces the rows: first an ArrayList, then a GenericListGridDataSource,
        // then null, which leaves no rows.
        grid.ItemsSource = new ArrayList { It("c", 1, 1) };
        Assert.Equal("c", Rows(grid, "Name"));
        grid.ItemsSource = new GenericListGridDataSource<Item> { List = new[] { It("d", 1, 1) } };
        Assert.Equal("d", Rows(grid, "Name"));
        grid.ItemsSource = null;
        Assert.Equal(0, grid.DataController.RowCount);
    }

    [Fact]
    public void ListChangesReachRows() {
        var items = new ObservableCollection<Item> { It("a", 1, 1) };
        var grid = Grid(items);
        items.Add(It("b", 1, 1));
        Assert.Equal("a,b", Rows(grid, "Name"));
        var list = new BindingList<Item> { It("a", 1, 1), It("b", 1, 1), It("c", 1, 1) };
        grid.ItemsSource = list;
        // The handler is attached after the switch to the BindingList, so only the notices below
        // are seen.
        var notices = new List<NotifyCollectionChangedEventArgs>();
        ((IGridDataSource)grid.DataController.DataSource).RowCollectionChanged += (s, e) => notices.Add(e);
        // Item raises no PropertyChanged, so this set alone sends no notice. ResetItem gives the
        // first notice, at index 1, and RemoveAt gives the second, at index 0.
        list[1].Name = "B";
        list.ResetItem(1);
        list.RemoveAt(0);
        Assert.Equal("B,c", Rows(grid, "Name"));
        Assert.Equal(1, notices[0].NewStartingIndex);
        Assert.Equal(0, notices[1].OldStartingIndex);
    }

    [Fact]
    public void UnboundColumnReadsWritesAndSorts() {
        var total = new NumberColumn { FieldName = "Total", IsUnbound = true };
        var grid = Grid(null);
        // Total is Qty × Price: 2×5 = 10, 1×30 = 30 and 3×1 = 3. The setter writes Qty back as
        // value ÷ Price, truncated to int.
        grid.CreateUnboundFieldFunction += (s, e) => e.Function = row => row.GetFieldValueGeneric<int>("Qty") * row.GetFieldValueGeneric<decimal>("Price");
        grid.CreateUnboundFieldSetter += (s, e) => e.Setter = (row, value) => ((Item)row.DataObject).Qty = (int)((decimal)value / ((Item)row.DataObject).Price);
        grid.Columns.Add(total);
        grid.ItemsSource = new List<Item> { It("a", 2, 5), It("b", 1, 30), It("c", 3, 1) };
        Assert.Equal("10,30,3", Rows(grid, "Total"));
        ((IEditableRowData)grid.GetRow(0)).SetFieldValue("Total", 20m);
        Assert.Equal(20m, grid.GetRow(0).GetFieldValue("Total"));
        total.SortOrder = ColumnSortOrder.Descending;
        Assert.Equal("b,a,c", Rows(grid, "Name"));
    }

    [Fact]
    public void TotalSummariesFollowData() {
        var items = new ObservableCollection<Item> { It("a", 2, 1), It("b", 4, 1) };
        var grid = Grid(items, new NumberColumn { FieldName = "Qty" });
        grid.CustomSummary += (s, e) => {
            // The custom summary starts from an empty string and appends each row's name and
            // quantity, which gives a2b4.
            if(e.SummaryProcess == CustomSummaryProcess.Start) e.TotalValue = "";
            if(e.SummaryProcess == CustomSummaryProcess.Calculate) e.TotalValue += ((Item)e.Row.DataObject).Name + e.FieldValue;
        };
        foreach(SummaryItemType type in new[] { SummaryItemType.Sum, SummaryItemType.Min, SummaryItemType.Max, SummaryItemType.Count, SummaryItemType.Average, SummaryItemType.Custom })
            grid.TotalSummaries.Add(new GridColumnSummary { FieldName = "Qty", Type = type });
        var values = Task.WhenAll(grid.TotalSummaries.Select(s => s.GetSummaryValueAsync())).Result;
        // For Qty 2 and 4 the results are sum 6, min 2, max 4, count 2 and average 3.
        Assert.Equal("6,2,4,2,3,a2b4", string.Join(",", values));
        int changes = 0;
        grid.TotalSummaries[0].PropertyChanged += (s, e) => changes += e.PropertyName == "SummaryValue" ? 1 : 0;
        items.Add(It("c", 9, 1));
        Assert.True(changes > 0);
        values = Task.WhenAll(grid.TotalSummaries.Select(s => s.GetSummaryValueAsync())).Result;
        // After c is added with 9, the sum is 15, the max 9, the count 3 and the average 5, and
        // the custom string gains c9.
        Assert.Equal("15,2,9,3,5,a2b4c9", string.Join(",", values));
        // The total summary text puts the summary type before the formatted value.
        Assert.Equal("Sum=15.00", DisplayTextHelper.Instance.GetTotalSummaryString("{0:N2}", grid.TotalSummaries[0], values[0]));
    }

    [Fact]
    public void GroupedColumnGivesGroups() {
        var name = new TextColumn { FieldName = "Name" };
        var grid = Grid(new List<Item> { It("b", 1, 1), It("a", 2, 1), It("b", 3, 1) }, name, new NumberColumn { FieldName = "Qty" });
        grid.GroupSummaries.Add(new GridColumnSummary { FieldName = "Qty", Type = SummaryItemType.Sum });
        name.IsGrouped = true;
        // Grouping by Name gives the groups a and b; a comes first, as handle -1.
        Assert.Equal(2, grid.DataController.GroupCount);
        var info = grid.DataController.GetGroupInfo(-2);
        Assert.Equal("b", info.Value);
        // The b group's rows start at handle 1, after a's single row, and its Qty sum is 1 + 3 =
        // 4.
        Assert.Equal(1, info.FirstRowIndex);
        Assert.Equal(4m, info.Summaries[0].GetSummaryValueAsync().Result);
        // The visible rows are two group rows plus three data rows. Collapsing group -1 hides a's
        // one row, so visible index 2 becomes b's first row, handle 1.
        Assert.Equal(5, grid.DataController.VisibleRowCount);
        grid.CollapseGroup(-1);
        Assert.Equal(4, grid.DataController.VisibleRowCount);
        Assert.Equal(1, grid.DataController.GetRowHandleByVisibleIndex(2));
    }

    [Fact]
    public void FilterRowConditions() {
        var name = new TextColumn { FieldName = "Name" };
        var qty = new NumberColumn { FieldName = "Qty" };
        var grid = Grid(new List<Item> { It("ab", 5, 1), It("ba", 15, 1), It("bb", 5, 1) }, name, qty);
        qty.AutoFilterValue = "5";
        // Qty "5" keeps ab and bb; then Name "A" keeps ab, even though the case differs.
        Assert.Equal("ab,bb", Rows(grid, "Name"));
        name.AutoFilterValue = "A";
        Assert.Equal("ab", Rows(grid, "Name"));
        qty.AutoFilterValue = null;
        name.AutoFilterCondition = AutoFilterCondition.Like;
        name.AutoFilterValue = "%b";
        // Like with "%b" matches names that end in b: ab and bb.
        Assert.Equal("ab,bb", Rows(grid, "Name"));
    }

    [Fact]
    public void ReusedFilterEditorFitsItsNewColumnOnly() {
        var first = new SwitchColumn { FieldName = "Active" };
        var second = new SwitchColumn { FieldName = "Active" };
        var check = (CheckBaseEdit)ColumnAutoFilterEditorFactory.Create(first);
        // Resetting for a column of the same kind returns the same editor, which is now bound only
        // to the new column.
        Assert.Same(check, ColumnAutoFilterEditorFactory.ResetCellSettings(check, second));
        check.CheckEdit.IsChecked = true;
        Assert.Null(first.AutoFilterValue);
        Assert.Equal(true, second.AutoFilterValue);
        // For a column of another kind, a different editor type is returned.
        Assert.IsType<TextBaseEdit>(ColumnAutoFilterEditorFactory.ResetCellSettings(check, new NumberColumn { FieldName = "Qty" }));
        Assert.IsType<PickerBaseEdit>(ColumnAutoFilterEditorFactory.ResetCellSettings(check, new PickerColumn { FieldName = "Qty" }));
    }
}
