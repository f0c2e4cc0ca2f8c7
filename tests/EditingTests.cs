/*
 * Tests row editing in a shown grid: opening editors for a whole row, committing or cancelling
 * them, adding and deleting rows, and how unbound, unparsable and templated values are written.
 * Show and ShowStock build and show a grid over fresh data. Editors, Row and RowTexts then search
 * that grid's element tree for the edit row's editors in column order, and for the plain row with
 * a given handle and its label texts. Each test drives the grid by taps or by its edit methods,
 * then checks both the items and the row's shown text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mobile;
using DevExpress.Mobile.DataGrid;
using DevExpress.Mobile.DataGrid.Internal;
using StandInPlatform;
using Xamarin.Forms;
using Xunit;
using static ElementTree;

public class EditingTests {
    public class Kind {
        public int Code { get; set; }
        public string Title { get; set; }
    }
    /// <summary>
    /// These are the picker items; the column stores Code and shows Title.
    /// </summary>
    static readonly Kind[] kinds = { new Kind { Code = 1, Title = "One" }, new Kind { Code = 2, Title = "Two" } };
    public class Stock {
        public string Name { get; set; }
        public int Qty { get; set; }
        public decimal Price { get; set; }
        public string Note { get; set; }
    }
    /// <summary>
    /// This list is static and shared by each test that calls ShowStock, which clears and refills
    /// it first so that no test sees another test's edits.
    /// </summary>
    static readonly List<Stock> stock = new List<Stock>();
    // Shows one item, Mop: Qty 2, Price 3, Note "oak"; an unbound Total is Qty × Price, and sets Qty.
    static GridControl ShowStock(params GridColumn[] columns) {
        Forms.Init();
        stock.Clear();
        stock.Add(new Stock { Name = "Mop", Qty = 2, Price = 3, Note = "oak" });
        var grid = new GridControl();
        grid.CreateUnboundFieldFunction += (s, e) => e.Function = row => row.GetFieldValueGeneric<int>("Qty") * row.GetFieldValueGeneric<decimal>("Price");
        grid.CreateUnboundFieldSetter += (s, e) => e.Setter = (row, value) => ((Stock)row.DataObject).Qty = (int)((decimal)value / ((Stock)row.DataObject).Price);
        foreach(GridColumn column in columns)
            grid.Columns.Add(column);
        grid.ItemsSource = stock;
        Platform.Show(new ContentPage { Content = grid });
        return grid;
    }

    static GridControl Show(List<Item> items) {
        Forms.Init();
        var grid = new GridControl();
        grid.Columns.Add(new TextColumn { FieldName = "Name" });
        grid.Columns.Add(new NumberColumn { FieldName = "Price" });
        grid.Columns.Add(new DateColumn { FieldName = "Date", DisplayFormat = "{0:yyyy-MM-dd}" });
        grid.Columns.Add(new SwitchColumn { FieldName = "Active" });
        // Kind saves the picked Code and shows its Title, while Id cannot be edited.
        grid.Columns.Add(new PickerColumn { FieldName = "Kind", ItemsSource = kinds, DisplayMember = "Title", ValueMember = "Code" });
        grid.Columns.Add(new NumberColumn { FieldName = "Id", IsReadOnly = true });
        grid.ItemsSource = items;
        Platform.Show(new ContentPage { Content = grid });
        return grid;
    }
    static List<Item> Items() {
        return new List<Item> {
            new Item { Id = 1, Name = "a", Price = 1, Date = new DateTime(2020, 1, 1), Kind = 1 },
            new Item { Id = 2, Name = "b", Price = 2, Date = new DateTime(2020, 1, 2), Kind = 1 }
        };
    }
    static List<IBaseEdit> Editors(GridControl grid) {
        // Gives every editor of the edit row in column order, so index i belongs to the ith
        // column.
        return Find<EditRowContainer>(grid).SelectMany(Find<EditCellView>).Select(c => c.Editor).ToList();
    }
    static RowContainer Row(GridControl grid, int rowHandle) {
        // The edit row is itself a RowContainer, so it is left out to get the plain row.
        return Find<RowContainer>(grid).First(r => !(r is EditRowContainer) && r.RowHandle == rowHandle);
    }
    static string[] RowTexts(GridControl grid, int rowHandle) {
        return Find<Label>(Row(grid, rowHandle)).Select(l => l.Text).ToArray();
    }

    [Fact]
    public void EditedValuesOfEachKindReachTheItemAndTheRow() {
        List<Item> items = Items();
        GridControl grid = Show(items);
        // A double tap on the second cell of row 1, Price, opens editors for the whole row and
        // focuses the Price editor.
        Platform.DoubleTap(Find<CellView>(Row(grid, 1)).ElementAt(1), new Point(5, 5));
        List<IBaseEdit> editors = Editors(grid);
        Assert.Equal(new[] { false, true }, editors.Take(2).Select(e => e.IsFocused));
        Assert.IsType<LabelBaseEdit>(editors[5]);
        // The read-only Id column gets a label editor that only shows the value.
        Assert.Equal("2", ((Label)editors[5].Editor).Text);
        // The date editor takes its format from the column's DisplayFormat, without the braces and
        // the index.
        Assert.Equal("yyyy-MM-dd", ((DateBaseEdit)editors[2]).Editor.Format);
        ((TextBaseEdit)editors[0]).Editor.Text = "bb";
        ((NumberBaseEdit)editors[1]).Editor.Text = "12.5";
        ((DateBaseEdit)editors[2]).Editor.Date = new DateTime(2024, 5, 6);
        Assert.True(Platform.Tap(((CheckBaseEdit)editors[3]).CheckEdit, new Point(5, 5)));
        ((Picker)editors[4].Editor).SelectedIndex = 1;
        grid.CloseEditor(true);
        Item item = items[1];
        Assert.Equal(new object[] { "bb", 12.5m, new DateTime(2024, 5, 6), true, 2 }, new object[] { item.Name, item.Price, item.Date, item.Active, item.Kind });
        // Committing closes the editors, and the row shows the new text, date and title, while row
        // 0 keeps its values.
        Assert.Empty(Editors(grid));
        string[] texts = RowTexts(grid, 1);
        Assert.Contains("bb", texts);
        Assert.Contains("2024-05-06", texts);
        Assert.Contains("Two", texts);
        Assert.Equal("a", items[0].Name);
    }
    [Fact]
    public void NewRowIsAddedOnCommit() {
        List<Item> items = Items();
        GridControl grid = Show(items);
        // The new row's editors open at once; committing appends the item, which becomes row
        // handle 2.
        grid.AddNewRow();
        ((TextBaseEdit)Editors(grid)[0]).Editor.Text = "c";
        ((NumberBaseEdit)Editors(grid)[1]).Editor.Text = "3";
        grid.CloseEditor(true);
        Assert.Equal(3, items.Count);
        Assert.Equal("c", items[2].Name);
        Assert.Equal(3m, items[2].Price);
        Assert.Contains("c", RowTexts(grid, 2));
    }
    [Fact]
    public void DeleteRemovesTheRowUnlessRefused() {
        List<Item> items = Items();
        GridControl grid = Show(items);
        bool allow = false;
        // The first delete is refused and leaves both items; the second removes a, so b becomes
        // row handle 0.
        grid.RowDeleting += (s, e) => e.Allow = allow;
        grid.DeleteRow(0);
        Assert.Equal(2, items.Count);
        allow = true;
        grid.DeleteRow(0);
        Assert.Equal("b", items.Single().Name);
        Assert.Contains("b", RowTexts(grid, 0));
    }
    [Fact]
    public void RefusedOrCancelledEditChangesNothing() {
        List<Item> items = Items();
        GridControl grid = Show(items);
        // Editing is refused for row 0, so ShowEditor opens nothing there; for row 1 the edit is
        // cancelled with CloseEditor(false).
        grid.RowEditStarting += (s, e) => e.Allow = e.RowHandle != 0;
        grid.ShowEditor(0, "Name");
        Assert.Empty(Editors(grid));
        grid.ShowEditor(1, "Name");
        ((TextBaseEdit)Editors(grid)[0]).Editor.Text = "x";
        grid.CloseEditor(false);
        Assert.Equal("b", items[1].Name);
        Assert.Empty(Editors(grid));
    }
    [Fact]
    public void UnboundNumberGetsANumberAndOnlyEditedFieldsAreWritten() {
        GridControl grid = ShowStock(new TextColumn { FieldName = "Name" }, new NumberColumn { FieldName = "Total", IsUnbound = true, DisplayFormat = "{0:N2}" }, new NumberColumn { FieldName = "Qty" });
        // Editors follow column order, so [1] is Total. Committing 15 runs the setter: Qty = 15 ÷
        // 3 = 5, and Total reads 5 × 3 = 15, shown as 15.00. Name was not edited and stays Mop.
        grid.ShowEditor(0, "Total");
        ((NumberBaseEdit)Editors(grid)[1]).Editor.Text = "15";
        grid.CloseEditor(true);
        Assert.Equal(new[] { "Mop", "15.00", "5" }, RowTexts(grid, 0));
    }
    [Fact]
    public void UnparsableNumberIsNotWrittenAndTheOtherValuesAre() {
        GridControl grid = ShowStock(new TextColumn { FieldName = "Name" }, new NumberColumn { FieldName = "Price" });
        grid.ShowEditor(0, "Price");
        ((TextBaseEdit)Editors(grid)[0]).Editor.Text = "Pail";
        ((NumberBaseEdit)Editors(grid)[1]).Editor.Text = "1.2.3";
        grid.CloseEditor(true);
        // "1.2.3" does not parse, so Price keeps 3, while the edited Name is still written.
        Assert.Equal(new[] { "Pail", "3" }, RowTexts(grid, 0));
    }
    [Fact]
    public void EditTemplateBindsTwoWayToTheEditedValue() {
        // The display label binds to the cell value itself, and the edit Entry binds two-way to
        // Values[Note]. The test shows that the Entry starts with the item's Note and that its new
        // text is what the commit writes.
        var note = new TemplateColumn {
            FieldName = "Note",
            DisplayTemplate = new DataTemplate(() => { var label = new Label(); label.SetBinding(Label.TextProperty, "."); return label; }),
            EditTemplate = new DataTemplate(() => { var entry = new Entry(); entry.SetBinding(Entry.TextProperty, "Values[Note]", BindingMode.TwoWay); return entry; })
        };
        GridControl grid = ShowStock(note);
        grid.ShowEditor(0, "Note");
        Entry editor = Find<Entry>(Find<EditRowContainer>(grid).Single()).Single();
        Assert.Equal("oak", editor.Text);
        editor.Text = "walnut";
        grid.CloseEditor(true);
        Assert.Equal("walnut", stock[0].Note);
        Assert.Equal(new[] { "walnut" }, RowTexts(grid, 0));
    }
    // One cell that is no editor: a summary cell.
    class SummaryCellProvider : IRowContentProvider {
        public int CellsCount { get { return 1; } }
        public void RegisterDelegate(IRowContentProviderDelegate rowDelegate) { }
        public double GetRowHeight(int rowHandle) { return 40; }
        public double GetCellWidth(int cellIndex) { return 100; }
        public BaseCellView CreateView(int cellIndex) { return new TotalSummaryView(new LabelControl()); }
        /// <summary>
        /// Does nothing, because the test only checks which view is created.
        /// </summary>
        public void UpdateCellView(BaseCellView cellView, int rowHandle, int cellIndex) { }
    }
    [Fact]
    public void EditRowRebuildsCellsThatAreNoEditorsAndDateEditorsTakeACommandFirst() {
        Forms.Init();
        var editRow = new EditRowContainer(new SummaryCellProvider(), 0, null, 0);
        ((IRowContentProviderDelegate)editRow).ContentInvalidated(true, true);
        Assert.IsType<TotalSummaryView>(Find<BaseCellView>(editRow).Single());
        var command = new Command(() => { });
        // Both date editors must give back the command that was set on them.
        foreach(IBaseEdit edit in new IBaseEdit[] { new DateBaseEdit(), new DXDateBaseEdit() }) {
            edit.EditValueChangedCommand = command;
            Assert.Same(command, edit.EditValueChangedCommand);
        }
    }
}
