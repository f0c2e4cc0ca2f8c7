/*
 * Checks conditional formatting of grid cells: a grid of three items is shown with the given
 * conditions, and then each visible cell's background, label colour and font are read back by item
 * name and field. The helpers share the last shown grid in a static field, so Cells can be read
 * again after sorting, removing a condition or replacing the items source. The cases cover value
 * comparisons, row-wide expression conditions, the order among several matching conditions, and
 * average-based and between conditions. They also cover a formatting engine over a grid without
 * columns.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Mobile.Core.ConditionalFormatting.Native;
using DevExpress.Mobile.DataGrid.Internal;
using StandInPlatform;
using Xamarin.Forms;
using Xunit;

namespace DevExpress.Mobile.DataGrid.Tests {
    public class FormattingTests {
        public class Item {
            public string Name { get; set; }
            public decimal Price { get; set; }
            public int Cost { get; set; }
        }
        /// <summary>
        /// Set by Show and read by Cells and the tests; the assembly runs its tests one at a time,
        /// so no two tests replace it at once.
        /// </summary>
        static GridControl grid;
        // Shows Tea (150, 20), Jam (70, 90), Oil (20, 10) and gives the shown cells by "Name.Field".
        static Dictionary<string, CellView> Show(params FormatConditionBase[] conditions) {
            Forms.Init();
            grid = new GridControl();
            grid.Columns.Add(new TextColumn() { FieldName = "Name" });
            grid.Columns.Add(new NumberColumn() { FieldName = "Price" });
            grid.Columns.Add(new NumberColumn() { FieldName = "Cost" });
            foreach(FormatConditionBase condition in conditions)
                grid.FormatConditions.Add(condition);
            grid.ItemsSource = new List<Item>() {
                new Item() { Name = "Tea", Price = 150, Cost = 20 }, new Item() { Name = "Jam", Price = 70, Cost = 90 }, new Item() { Name = "Oil", Price = 20, Cost = 10 } };
            Platform.Show(new ContentPage() { Content = grid });
            return Cells();
        }
        static Dictionary<string, CellView> Cells() {
            // Only cells whose parent is a RowContainer count. The key joins the Name of the row
            // under the cell's current row handle with the field, as in Tea.Price, and
            // ToDictionary throws if two cells give the same key.
            return ElementTree.Find<CellView>(grid).Where(c => c.Parent is RowContainer)
                .ToDictionary(c => grid.GetRow(c.CellData.Index.RowHandle).GetFieldValue("Name") + "." + c.CellData.Index.FieldName);
        }
        static Label Label(CellView cell) {
            // The first Label under the cell holds the text colour and font that the tests check.
            return ElementTree.Find<Label>(cell).First();
        }
        [Fact]
        public void PriceCellsOver100TurnRed() {
            var cells = Show(new FormatCondition() { FieldName = "Price", Operator = ConditionOperator.Greater, Value1 = 100, BackgroundColor = Color.Red });
            // Three items times three columns give the nine cells.
            Assert.Equal(9, cells.Count);
            // Only Tea's Price of 150 is above 100; Jam's 70 and Oil's 20 stay uncoloured.
            Assert.Equal(new[] { "Tea.Price" }, cells.Where(p => p.Value.BackgroundColor == Color.Red).Select(p => p.Key));
        }
        [Fact]
        public void RowConditionColoursItsRowAndTheFirstMatchWins() {
            var cells = Show(
                new FormatCondition() { FieldName = "Price", Operator = ConditionOperator.Greater, Value1 = 50, BackgroundColor = Color.Green },
                new FormatCondition() { FieldName = "Price", Operator = ConditionOperator.Greater, Value1 = 100, BackgroundColor = Color.Red },
                new ExpressionConditionBase() { ApplyToRow = true, Expression = "[Price] < [Cost]", TextColor = Color.Blue, FontAttributes = FontAttributes.Bold });
            // Tea's 150 meets both Greater conditions, and green is expected, so the condition
            // earlier in the collection takes effect.
            Assert.Equal(Color.Green, cells["Tea.Price"].BackgroundColor);
            // Only Jam has Price below Cost (70 < 90), so the row condition styles all three of
            // its cells, while Tea (150 > 20) keeps its text colour.
            foreach(string field in new[] { "Name", "Price", "Cost" }) {
                Assert.Equal(Color.Blue, Label(cells["Jam." + field]).TextColor);
                Assert.Equal(FontAttributes.Bold, Label(cells["Jam." + field]).FontAttributes);
                Assert.NotEqual(Color.Blue, Label(cells["Tea." + field]).TextColor);
            }
            Assert.NotEqual(Color.Green, cells["Jam.Price"].BackgroundColor);
            // Sorted by name, Jam's row views show Oil: the bold font stays with Jam.
            grid.Columns["Name"].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            // Cells maps each cell through its current row handle, so the bold cells must still be
            // keyed as Jam's after the reorder.
            Assert.Equal(new[] { "Jam.Cost", "Jam.Name", "Jam.Price" }, Cells().Where(p => Label(p.Value).FontAttributes == FontAttributes.Bold).Select(p => p.Key).OrderBy(k => k));
            // Without the condition every cell has the plain font again.
            grid.FormatConditions.RemoveAt(2);
            Assert.All(Cells().Values, c => Assert.Equal(FontAttributes.None, Label(c).FontAttributes));
        }
        [Fact]
        public void ReplacedItemIsFormattedByItsOwnValues() {
            // Show fills the static grid; its items source is then replaced by an observable
            // collection, so replacing an element raises a change that the grid can hear.
            Show(new FormatCondition() { FieldName = "Price", Operator = ConditionOperator.Greater, Value1 = 100, BackgroundColor = Color.Red });
            var items = new ObservableCollection<Item>() { new Item() { Name = "Solo", Price = 500 } };
            grid.ItemsSource = items;
            Assert.Equal(Color.Red, Cells()["Solo.Price"].BackgroundColor);
            // Other's Price of 50 is below 100, so the cell that showed Solo must drop the red
            // background that was computed for Solo.
            items[0] = new Item() { Name = "Other", Price = 50 };
            Assert.NotEqual(Color.Red, Cells()["Other.Price"].BackgroundColor);
        }
        [Fact]
        public void AboveAverageBetweenAndQuotedString() {
            var cells = Show(
                new FormatCondition() { FieldName = "Price", Operator = ConditionOperator.Greater, SummaryType = ConditionalFormatSummaryType.Average, BackgroundColor = Color.Red },
                new FormatCondition() { FieldName = "Cost", Operator = ConditionOperator.Between, Value1 = 15, Value2 = "[Price]", BackgroundColor = Color.Red },
                new ExpressionConditionBase() { FieldName = "Name", Expression = "[Name] <> 'Jam'", BackgroundColor = Color.Red });
            // Price's average is (150 + 70 + 20) / 3 = 80, so only Tea's 150 exceeds it. Cost
            // between 15 and the row's Price keeps Tea (15 ≤ 20 ≤ 150) but not Jam (90 > 70) or
            // Oil (10 < 15). The quoted 'Jam' test, limited to the Name field, colours the Name
            // cells of Tea and Oil.
            Assert.Equal(new[] { "Tea.Name", "Tea.Price", "Tea.Cost", "Oil.Name" }.OrderBy(k => k),
                cells.Where(p => p.Value.BackgroundColor == Color.Red).Select(p => p.Key).OrderBy(k => k));
        }
        [Fact]
        public void CellOfAGridWithoutVisibleColumnsGetsNoFormat() {
            Forms.Init();
            // The engine gets a fresh grid with no columns, and the cell is built by hand for row
            // 0, field Price, value 150.
            var engine = new ConditionalFormattingEngine(new GridControl());
            var cell = new CellView() { CellData = new CellData(new CellIndex(0, "Price"), 150) };
            // With no visible column to match, the engine applies nothing and reports no font
            // formatting for the cell.
            Assert.False(engine.ApplyConditionalFormatting(cell));
            Assert.False(engine.SupportsFontConditionalFormatting(cell));
        }
    }
}
