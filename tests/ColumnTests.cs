/*
 * Tests how grid columns sort and group. CreateGrid builds a grid in a chosen sort mode over the
 * same four items, and Rows reads one field from every row handle in turn, so each expected string
 * gives the data order after a change. In single-column mode, setting one column's sort or
 * grouping clears the other column's. In multiple-column mode, sort indexes give the key priority
 * and close up when a key is cleared.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.Mobile.DataGrid;
using Xunit;

public class ColumnTests {
    public class Item {
        public string Name { get; set; }
        public int Age { get; set; }
        public string City { get; set; }
        public int Kind { get; set; }
    }
    public class Kind {
        public int Id { get; set; }
        public string Title { get; set; }
    }
    static GridControl CreateGrid(GridSortMode sortMode, params GridColumn[] columns) {
        DevExpress.Mobile.Forms.Init();
        var grid = new GridControl { SortMode = sortMode };
        foreach(GridColumn column in columns)
            grid.Columns.Add(column);
        // The fixed data is (b, 9, Y, 1), (a, 100, Y, 2), (a, 10, X, 3) and (a, 7, Y, 3) for Name,
        // Age, City and Kind; with no sort, Age reads 9,100,10,7.
        grid.ItemsSource = new List<Item> {
            new Item { Name = "b", Age = 9, City = "Y", Kind = 1 },
            new Item { Name = "a", Age = 100, City = "Y", Kind = 2 },
            new Item { Name = "a", Age = 10, City = "X", Kind = 3 },
            new Item { Name = "a", Age = 7, City = "Y", Kind = 3 },
        };
        return grid;
    }
    static string Rows(GridControl grid, string fieldName) {
        return string.Join(",", Enumerable.Range(0, grid.DataController.RowCount).Select(h => grid.GetRow(h).GetFieldValue(fieldName)));
    }

    [Fact]
    public void SingleModeKeepsOneSortedColumn() {
        var name = new TextColumn { FieldName = "Name" };
        var age = new NumberColumn { FieldName = "Age" };
        var grid = CreateGrid(GridSortMode.SingleColumn, name, age);
        name.SortOrder = ColumnSortOrder.Ascending;
        // Sorting Age in single-column mode drops Name's sort, so only Age orders the rows,
        // largest first.
        age.SortOrder = ColumnSortOrder.Descending;
        Assert.Equal(ColumnSortOrder.None, name.SortOrder);
        Assert.Equal(-1, name.SortIndex);
        Assert.Equal("100,10,9,7", Rows(grid, "Age"));
        age.SortOrder = ColumnSortOrder.None;
        Assert.Equal("9,100,10,7", Rows(grid, "Age"));
    }
    [Fact]
    public void MultipleModeOrdersByKeysInTurnAndClearsOne() {
        var name = new TextColumn { FieldName = "Name" };
        var age = new NumberColumn { FieldName = "Age" };
        var city = new TextColumn { FieldName = "City" };
        var grid = CreateGrid(GridSortMode.MultipleColumns, name, age, city);
        city.SortOrder = ColumnSortOrder.Ascending;
        name.SortOrder = ColumnSortOrder.Descending;
        age.SortOrder = ColumnSortOrder.Ascending;
        Assert.Equal(new[] { 1, 2, 0 }, new[] { name.SortIndex, age.SortIndex, city.SortIndex });
        // City ascending puts the X row (10) first. Among the Y rows, Name descending puts b (9)
        // before the a rows, which Age ascending orders 7, 100.
        Assert.Equal("10,9,7,100", Rows(grid, "Age"));
        name.SortOrder = ColumnSortOrder.None;
        Assert.Equal(new[] { -1, 1, 0 }, new[] { name.SortIndex, age.SortIndex, city.SortIndex });
        // With Name cleared, City's X row stays first and the Y rows fall to Age alone: 7, 9, 100.
        Assert.Equal("10,7,9,100", Rows(grid, "Age"));
    }
    [Fact]
    public void DisplayTextSortModeSortsByShownText() {
        var age = new NumberColumn { FieldName = "Age", DisplayFormat = "{0:N0}", SortMode = ColumnSortMode.DisplayText };
        var kind = new PickerColumn { FieldName = "Kind", ItemsSource = new[] { new Kind { Id = 1, Title = "z" }, new Kind { Id = 2, Title = "b" }, new Kind { Id = 3, Title = "c" } }, DisplayMember = "Title", ValueMember = "Id" };
        var grid = CreateGrid(GridSortMode.SingleColumn, age, kind);
        age.SortOrder = ColumnSortOrder.Ascending;
        // The display text is compared as strings, so "10" < "100" < "7" < "9".
        Assert.Equal("10,100,7,9", Rows(grid, "Age"));
        kind.SortOrder = ColumnSortOrder.Ascending;
        // Kind sorts by the picker titles z, b, c for ids 1, 2, 3, which gives b, c, c, z; in
        // single-column mode this also clears Age's sort.
        Assert.Equal("2,3,3,1", Rows(grid, "Kind"));
    }
    [Fact]
    public void SecondGroupedColumnTakesOver() {
        var name = new TextColumn { FieldName = "Name" };
        var city = new TextColumn { FieldName = "City" };
        var grid = CreateGrid(GridSortMode.SingleColumn, name, city);
        name.IsGrouped = true;
        city.IsGrouped = true;
        // Grouping City in single-column mode ungroups Name, so the first group, handle -1, is
        // City's X.
        Assert.False(name.IsGrouped);
        Assert.Equal("City", grid.GetGroupInfo(-1).FieldName);
        Assert.Equal("X", grid.GetGroupInfo(-1).Value);
    }
}
