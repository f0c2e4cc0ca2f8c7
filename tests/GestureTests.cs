/*
 * Checks how the shown grid responds to touch input sent through Platform: taps, double taps,
 * pinches, drags, scrolls and pulls. Show builds a grid of count items whose Group alternates
 * between 0 and 1. Row finds a row container by its handle, and Cell finds a view by its place
 * among that row's logical children. Each case then reads grid state, the events raised, or view
 * widths and offsets to confirm the gesture's effect.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.Mobile;
using DevExpress.Mobile.DataGrid;
using DevExpress.Mobile.DataGrid.Internal;
using StandInPlatform;
using Xamarin.Forms;
using Xunit;
using static ElementTree;

public class GestureTests {
    public class Item {
        public string Name { get; set; }
        public int Group { get; set; }
    }
    static GridControl Show(int count) {
        Forms.Init();
        var grid = new GridControl { ItemsSource = Enumerable.Range(0, count).Select(i => new Item { Name = "n" + i, Group = i % 2 }).ToList() };
        grid.Columns.Add(new TextColumn { FieldName = "Name" });
        grid.Columns.Add(new NumberColumn { FieldName = "Group" });
        Platform.Show(new ContentPage { Content = grid });
        return grid;
    }
    static RowContainer Row(GridControl grid, int rowHandle) {
        return Find<RowContainer>(grid).Single(row => row.RowHandle == rowHandle);
    }
    static View Cell(GridControl grid, int rowHandle, int index) {
        // The index follows column order, so 0 is the Name cell and 1 is the Group cell.
        return (View)((IElementController)Row(grid, rowHandle)).LogicalChildren[index];
    }

    [Fact]
    public void TapAndDoubleTapRaiseRowEventsWithField() {
        GridControl grid = Show(3);
        var taps = new List<string>();
        grid.RowTap += (s, e) => taps.Add("tap " + e.RowHandle + " " + e.FieldName);
        grid.RowDoubleTap += (s, e) => { taps.Add("double " + e.RowHandle + " " + e.FieldName); e.Handled = true; };
        Platform.Tap(Cell(grid, 1, 1), new Point(5, 5));
        Platform.DoubleTap(Cell(grid, 2, 0), new Point(5, 5));
        // The double tap on row 2 adds no tap entry and does not move the selection, which stays
        // on row 1 from the single tap.
        Assert.Equal(new[] { "tap 1 Group", "double 2 Name" }, taps);
        Assert.Equal(1, grid.SelectedRowHandle);
    }
    [Fact]
    public void HeaderTapSortsAndGroupRowTapCollapses() {
        GridControl grid = Show(4);
        HeaderView header = Find<HeaderView>(grid).First();
        // Each tap on the Name header steps its sort: from none to ascending, then from ascending
        // to descending.
        Platform.Tap(header, new Point(5, 5));
        Assert.Equal(ColumnSortOrder.Ascending, grid.Columns["Name"].SortOrder);
        Platform.Tap(header, new Point(5, 5));
        Assert.Equal(ColumnSortOrder.Descending, grid.Columns["Name"].SortOrder);
        grid.Columns["Group"].IsGrouped = true;
        RowsLayout rows = Find<RowsLayout>(grid).Single();
        // After grouping, the point (5,5) in the rows layout falls on the top group row, which the
        // test expects under handle -1, so each tap toggles its collapsed state.
        Platform.Tap(rows, new Point(5, 5));
        Assert.True(grid.IsGroupCollapsed(-1));
        Platform.Tap(rows, new Point(5, 5));
        Assert.False(grid.IsGroupCollapsed(-1));
    }
    [Fact]
    public void PinchWidensColumnBySpanChange() {
        GridControl grid = Show(3);
        HeaderView header = Find<HeaderView>(grid).First();
        double width = grid.Columns["Name"].ActualWidth;
        Platform.Pinch(header, new Point(5, 5), 100, 130);
        // The span grows from 100 to 130 and the column is expected to be 30 wider, so the span
        // change maps one to one onto width, checked to three decimals.
        Assert.Equal(width + 30, grid.Columns["Name"].ActualWidth, 3);
        // The other column gives up the same width, so the columns still fill the grid exactly.
        Assert.Equal(grid.Width, grid.Columns.Sum(column => column.ActualWidth), 3);
        // A pinch wider than the grid leaves the other column its minimum width.
        Platform.Pinch(header, new Point(5, 5), 100, 1000);
        // Group stops at 20, and the following sum check shows that Name takes the rest.
        Assert.Equal(20, grid.Columns["Group"].ActualWidth, 3);
        Assert.Equal(grid.Width, grid.Columns.Sum(column => column.ActualWidth), 3);
    }
    [Fact]
    public void DragShowsSwipeButtonsAndTapOnOneReachesApp() {
        GridControl grid = Show(3);
        grid.SwipeButtons.Add(new SwipeButtonInfo { Caption = "Delete", Width = 60 });
        grid.SwipeButtons.Add(new SwipeButtonInfo { Caption = "Mark", Width = 40 });
        var clicks = new List<string>();
        grid.SwipeButtonClick += (s, e) => clicks.Add(e.RowHandle + " " + e.ButtonInfo.Caption);
        grid.RowTap += (s, e) => clicks.Add("tap");
        Platform.Drag(Cell(grid, 1, 0), new Point(200, 5), -30);
        // A 30-point drag to the left is too short to open any buttons.
        Assert.Empty(Find<SwipeButton>(grid));
        Platform.Drag(Cell(grid, 1, 0), new Point(200, 5), -70);
        // A 70-point drag opens the row fully at -100, the sum of both button widths, 60 + 40.
        Assert.Equal(-100, Row(grid, 1).TranslationX);
        SwipeButton[] buttons = Find<SwipeButton>(grid).ToArray();
        Assert.Equal(new[] { 60.0, 40.0 }, buttons.Select(button => button.Width));
        // Tapping Mark raises SwipeButtonClick for row 1 without a RowTap, and the row slides back
        // to 0.
        Platform.Tap(buttons[1], new Point(5, 5));
        Assert.Equal(new[] { "1 Mark" }, clicks);
        Assert.Equal(0, Row(grid, 1).TranslationX);
        Platform.Drag(Cell(grid, 1, 0), new Point(200, 5), -70);
        // With the buttons open again, tapping another row only closes them: no tap and no second
        // click are recorded.
        Platform.Tap(Cell(grid, 0, 0), new Point(5, 5));
        Assert.Equal(new[] { "1 Mark" }, clicks);
        Assert.Empty(Find<SwipeButton>(grid));
    }
    [Fact]
    public void LoadMoreRunsOnceAtBottomAndScrollsRowOut() {
        GridControl grid = Show(100);
        int commands = 0, events = 0;
        grid.LoadMoreCommand = new Command(() => commands++);
        grid.LoadMore += (s, e) => events++;
        grid.IsLoadMoreEnabled = true;
        ScrollView scroll = Find<ScrollView>(grid).Single();
        // 100 rows are far taller than the view, so a scroll of 100000 reaches the bottom.
        Platform.Scroll(scroll, 100000);
        Assert.Equal(1, commands);
        Assert.Equal(1, events);
        // The visible bottom equals 100 × RowHeight, so the view rests exactly at the last data
        // row.
        Assert.Equal(100 * grid.RowHeight, scroll.ScrollY + scroll.Height, 3);
        Platform.Scroll(scroll, 100000);
        // A second scroll to the bottom runs the command again.
        Assert.Equal(2, commands);
    }
    [Fact]
    public void PullToFullProgressRefreshesOnceAndResets() {
        GridControl grid = Show(3);
        int commands = 0, events = 0;
        grid.PullToRefreshCommand = new Command(() => commands++);
        grid.PullToRefresh += (s, e) => events++;
        PullToRefreshView pull = Find<PullToRefreshView>(grid).Single();
        Platform.Pull(pull, 100);
        // With IsPullToRefreshEnabled off, a pull raises nothing.
        Assert.Equal(0, events);
        grid.IsPullToRefreshEnabled = true;
        Platform.Pull(pull, 60);
        Platform.Pull(pull, 100);
        Assert.Equal(1, commands);
        Assert.Equal(1, events);
        // The pull of 60 triggers nothing and the pull of 100 refreshes once, after which Progress
        // drops back to 0.
        Assert.Equal(0, pull.Progress);
    }
}
