/*
 * Checks what the shown grid draws: header and cell texts for each column kind, selection colour,
 * rows kept in view while scrolling and filtering, and group and total summary rows. It also
 * covers the filter row's editors, image cells and the warning shown when the platform was not set
 * up. Show builds five columns of different kinds over the given items and shows the grid. Texts
 * joins every label under an element with |, and Rows does the same for each row view in the rows
 * layout, ordered by Y. Most assertions compare these joined strings, so any change in label order
 * or count changes the expected texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.Mobile;
using DevExpress.Mobile.Core;
using DevExpress.Mobile.DataGrid;
using DevExpress.Mobile.DataGrid.Internal;
using StandInPlatform;
using Xamarin.Forms;
using Xunit;
using static ElementTree;

public class ViewTests {
    /// <summary>
    /// Picker entries: Kind values 1 and 2 are shown by their Title.
    /// </summary>
    static readonly object[] kinds = { new { Code = 1, Title = "One" }, new { Code = 2, Title = "Two" } };
    static GridControl Show(params Item[] items) {
        Forms.Init();
        var grid = new GridControl { ItemsSource = items.ToList() };
        grid.Columns.Add(new TextColumn { FieldName = "Name" });
        grid.Columns.Add(new NumberColumn { FieldName = "Price", DisplayFormat = "{0:N2}" });
        grid.Columns.Add(new DateColumn { FieldName = "Date", DisplayFormat = "{0:yyyy-MM-dd}" });
        grid.Columns.Add(new SwitchColumn { FieldName = "Active" });
        grid.Columns.Add(new PickerColumn { FieldName = "Kind", ItemsSource = kinds, DisplayMember = "Title", ValueMember = "Code" });
        Platform.Show(new ContentPage { Content = grid });
        return grid;
    }
    static Item[] Items() {
        return new[] {
            new Item { Name = "pen", Price = 1.5m, Date = new DateTime(2020, 1, 2), Active = true, Kind = 2 },
            new Item { Name = "cup", Price = 1234m, Date = new DateTime(2021, 3, 4), Kind = 1 },
            new Item { Name = "box", Price = 7m, Date = new DateTime(2021, 3, 4), Kind = 1 }
        };
    }
    static string Texts(Element element) {
        return string.Join("|", Find<Label>(element).Select(label => label.Text));
    }
    // What each row in view shows, top to bottom.
    static string[] Rows(GridControl grid) {
        return Find<RowsLayout>(grid).Single().Children.OrderBy(row => row.Y).Select(Texts).ToArray();
    }

    [Fact]
    public void RowsShowEveryColumnKindFormatted() {
        GridControl grid = Show(Items());
        grid.Columns["Price"].SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
        // Each header yields two labels, its caption and a sort glyph, which stays empty unless
        // the column is sorted; Price descending gives ▼.
        Assert.Equal("Name||Price|▼|Date||Active||Kind|", Texts(Find<HeadersContainer>(grid).Single()));
        // Sorting by Price descending orders cup (1234), box (7), pen (1.5). N2 adds a group
        // separator and two decimals, and the switch column draws ✓ or ✗.
        Assert.Equal(new[] { "cup|1,234.00|2021-03-04|✗|One", "box|7.00|2021-03-04|✗|One", "pen|1.50|2020-01-02|✓|Two" }, Rows(grid));
        grid.SelectedRowHandle = 1;
        Color selected = DevExpress.Mobile.DataGrid.Theme.ThemeManager.Theme.CellCustomizer.SelectionColor;
        // Handle 1 is the second row from the top after sorting, and only that row's cells all
        // take the theme's selection colour.
        Assert.Equal(new[] { false, true, false }, Find<RowContainer>(grid).OrderBy(row => row.Y).Select(row => row.Children.All(cell => cell.BackgroundColor == selected)));
    }
    [Fact]
    public void TapOnADisplayedSwitchReachesTheRow() {
        GridControl grid = Show(Items());
        var taps = new List<string>();
        grid.RowTap += (s, e) => taps.Add(e.RowHandle + " " + e.FieldName);
        // The fourth cell in row 1 is the Active switch.
        View cell = Find<CellView>(Find<RowContainer>(grid).Single(row => row.RowHandle == 1)).ElementAt(3);
        // The point is the cell's centre in rows layout coordinates, X from the cell and Y from
        // its row's top. It lands on the switch yet must come out as a row tap with field Active.
        Platform.Tap(Find<RowsLayout>(grid).Single(), new Point(cell.X + cell.Width / 2, ((View)cell.Parent).Y + cell.Height / 2));
        Assert.Equal(new[] { "1 Active" }, taps);
    }
    [Fact]
    public void RowsInViewFollowTheScrollAndComeBackWhenFewer() {
        GridControl grid = Show(Enumerable.Range(0, 100).Select(i => new Item { Name = "n" + i }).ToArray());
        ScrollView scroll = Find<ScrollView>(grid).Single();
        Platform.Scroll(scroll, 400);
        string[] rows = Rows(grid).Select(row => row.Split('|')[0]).ToArray();
        // After 400 points of scroll, the 19 row views in view run from n10 to n28.
        Assert.Equal(Enumerable.Range(10, 19).Select(i => "n" + i), rows);
        // Only n9 and n90 to n99 match, eleven rows, so the scroll goes back to 0 and the rows
        // start at n9.
        grid.Columns["Name"].AutoFilterValue = "n9";
        Assert.Equal(0, scroll.ScrollY);
        Assert.Equal(new[] { "n9", "n90", "n91" }, Rows(grid).Take(3).Select(row => row.Split('|')[0]));
    }
    [Fact]
    public void GroupRowsShowCaptionValueAndSummary() {
        GridControl grid = Show(Items());
        grid.GroupSummaries.Add(new GridColumnSummary { FieldName = "Price", Type = DevExpress.XtraExport.Helpers.SummaryItemType.Sum });
        // A custom summary that nobody calculates is null, and left out with its separator.
        grid.GroupSummaries.Add(new GridColumnSummary { FieldName = "Price", Type = DevExpress.XtraExport.Helpers.SummaryItemType.Custom });
        grid.Columns["Date"].IsGrouped = true;
        // Group summaries arrive later, so the test waits until no row shows (null).
        Platform.RunUntil(() => !Rows(grid).Any(row => row.Contains("(null)")));
        // The second group's sum is 1234 + 7 = 1241, formatted with N2.
        Assert.Equal(new[] { "Date: 2020-01-02|Sum=1.50", "pen|1.50|2020-01-02|✓|Two", "Date: 2021-03-04|Sum=1,241.00", "cup|1,234.00|2021-03-04|✗|One", "box|7.00|2021-03-04|✗|One" }, Rows(grid));
    }
    [Fact]
    public void FilterRowFiltersByEachColumnKindAndClears() {
        GridControl grid = Show(Items());
        // The filter row panel is the parent of the first EditCellView and stays hidden until
        // IsAutoFilterPanelVisible is set.
        View panel = (View)Find<EditCellView>(grid).First().Parent;
        Assert.False(panel.IsVisible);
        grid.IsAutoFilterPanelVisible = true;
        Assert.True(panel.IsVisible);
        // Editors follow column order: Name, Price, Date, Active, Kind.
        List<IBaseEdit> editors = Find<EditCellView>(grid).Select(cell => cell.Editor).ToList();
        var picker = (Picker)editors[4].Editor;
        var check = (CheckEdit)editors[3].Editor;
        // An unset check editor shows – for the "any" state.
        Assert.Equal("–", Texts(check));
        var filters = new Action<bool>[] {
            on => ((Entry)editors[0].Editor).Text = on ? "cu" : "",
            on => ((Entry)editors[1].Editor).Text = on ? "7" : "",
            on => ((DateEditorWrapper)editors[2].Editor).Date = on ? new DateTime(2021, 3, 4) : (DateTime?)null,
            on => check.IsChecked = on ? (bool?)true : null,
            on => picker.SelectedIndex = on ? picker.Items.IndexOf("One") : 0
        };
        // cu keeps cup, and 7 keeps box, whose price is 7. The date keeps cup and box, Active set
        // to true keeps pen, and Kind One keeps cup and box.
        var names = new[] { "cup", "box", "cup,box", "pen", "cup,box" };
        for(int i = 0; i < filters.Length; i++) {
            filters[i](true);
            Assert.Equal(names[i], string.Join(",", Rows(grid).Select(row => row.Split('|')[0])));
            // Each filter is cleared before the next one, and all three rows must come back.
            filters[i](false);
            Assert.Equal(3, Rows(grid).Length);
        }
        // A finger's tap on the switch cell goes from "any" to "off".
        View checkCell = (View)check.Parent;
        // Tap returns true when the tap is handled, and the unchecked filter keeps the two
        // inactive rows.
        Assert.True(Platform.Tap(panel, new Point(checkCell.X + 5, checkCell.Y + 5)));
        Assert.Equal("cup,box", string.Join(",", Rows(grid).Select(row => row.Split('|')[0])));
        // Resets the check filter so that the name check below starts from all three rows.
        check.IsChecked = null;
        // Without immediate update the typed text filters when the input is completed.
        grid.Columns["Name"].ImmediateUpdateAutoFilter = false;
        var name = (Entry)editors[0].Editor;
        name.Text = "pe";
        Assert.Equal(3, Rows(grid).Length);
        ((IEntryController)name).SendCompleted();
        Assert.Equal("pen", string.Join(",", Rows(grid).Select(row => row.Split('|')[0])));
    }
    [Fact]
    public void SummaryRowShowsTotalsUnderTheirColumns() {
        GridControl grid = Show(Items());
        // Summaries are computed off the app's thread; their texts are set on it.
        var threads = new List<Thread>();
        // Records the thread behind every Text change of any view added under the grid.
        grid.DescendantAdded += (s, e) => e.Element.PropertyChanged += (o, a) => { if(a.PropertyName == "Text") lock(threads) threads.Add(Thread.CurrentThread); };
        grid.TotalSummaries.Add(new GridColumnSummary { FieldName = "Price", Type = DevExpress.XtraExport.Helpers.SummaryItemType.Sum });
        grid.TotalSummaries.Add(new GridColumnSummary { FieldName = "Name", Type = DevExpress.XtraExport.Helpers.SummaryItemType.Count });
        grid.TotalSummaries.Add(new GridColumnSummary { FieldName = "Date", Type = DevExpress.XtraExport.Helpers.SummaryItemType.Max });
        List<HeaderView> headers = Find<HeaderView>(grid).ToList();
        Func<string[]> totals = () => Find<TotalSummaryView>(grid).Select(Texts).ToArray();
        // Totals appear in column order: Count for Name, Sum 1.5 + 1234 + 7 = 1242.50, then Max
        // for Date. RunUntil waits because they arrive later.
        Assert.True(Platform.RunUntil(() => totals().SequenceEqual(new[] { "Count=3", "Sum=1,242.50", "Max=2021-03-04" })));
        // Each total sits at the X of its column's header.
        Assert.Equal(new[] { headers[0].X, headers[1].X, headers[2].X }, Find<TotalSummaryView>(grid).Select(view => view.X));
        // Over no rows a summary with no values shows no value.
        grid.Columns["Name"].AutoFilterValue = "none";
        Assert.True(Platform.RunUntil(() => totals().SequenceEqual(new[] { "Count=0", "Sum=0.00", "Max=" })));
        // Every recorded Text change must have run on the test's own thread.
        lock(threads) Assert.All(threads, thread => Assert.Equal(Thread.CurrentThread, thread));
    }
    [Fact]
    public void SummaryCellBoundElsewhereNoLongerHearsItsOldItem() {
        Forms.Init();
        var label = new LabelControl();
        var old = new TotalSummaryItemData(new GridColumnSummary { FieldName = "Price", Type = DevExpress.XtraExport.Helpers.SummaryItemType.Sum }, null);
        var view = new TotalSummaryView(label) { BindingContext = old };
        // Rebinding the view to a plain string must detach it from the old item.
        view.BindingContext = "other";
        old.SummaryText = "Sum=1";
        // The label keeps its blank text instead of taking Sum=1 from the old item.
        Assert.Equal(" ", label.Text);
    }
    [Fact]
    public void ResetDisplayCellOfAnotherKindIsLeftAsItIs() {
        var cell = new LabelBaseEdit();
        // The label cell isn't of the switch column's kind, so the reset leaves its Column unset.
        ColumnCellFactory.ResetCellSettings(cell, new SwitchColumn { FieldName = "Active" });
        Assert.Null(cell.Column);
    }
    [Fact]
    public void ImageUrlShowsInItsCell() {
        Forms.Init();
        var grid = new GridControl { ItemsSource = new[] { new { Photo = "https://example.com/desk.jpg" } }.ToList() };
        grid.Columns.Add(new ImageColumn { FieldName = "Photo" });
        Platform.Show(new ContentPage { Content = grid });
        // The URL string is shown through a UriImageSource on the one Image in the rows.
        Assert.Equal(new Uri("https://example.com/desk.jpg"), ((UriImageSource)Find<Image>(Find<RowsLayout>(grid).Single()).Single().Source).Uri);
    }
    [Fact]
    public void GridWarnsWhenPlatformWasNotInitialized() {
        Platform.Start();
        // The gesture recognizer service is removed before the first grid is built.
        GlobalServices.Instance.RemoveService<IGestureRecognizerService>();
        var grid = new GridControl();
        Platform.Show(new ContentPage { Content = grid });
        Forms.Init();
        GridControl initialized = Show();
        // Only the grid built before Forms.Init shows a red view; the grid built afterwards shows
        // none.
        Assert.Single(grid.Children, view => view.BackgroundColor == Color.Red);
        Assert.DoesNotContain(initialized.Children, view => view.BackgroundColor == Color.Red);
    }
}
