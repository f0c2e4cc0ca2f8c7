/*
 * Checks the grid's CSV export by building grids in code, exporting them into a StringWriter and
 * comparing the non-empty lines of the text. One case covers grouping with per-group and total
 * sums. The other covers displayed texts of picker cells and a summary whose field has no column.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace DevExpress.Mobile.DataGrid.Tests {
    public class ExportTests {
        public class Item {
            public string Name { get; set; }
            public string Category { get; set; }
            public int Price { get; set; }
        }
        [Fact]
        public void GroupedGridExportsHeadersRowsGroupSumsAndTotal() {
            DevExpress.Mobile.Forms.Init();
            var grid = new GridControl();
            grid.Columns.Add(new TextColumn() { FieldName = "Name" });
            grid.Columns.Add(new TextColumn() { FieldName = "Category", IsGrouped = true });
            grid.Columns.Add(new NumberColumn() { FieldName = "Price" });
            // The group sum goes on a line after each group's rows, with empty Name and Category
            // fields so that Sum= lands under Price.
            grid.GroupSummaries.Add(new GridColumnSummary() { FieldName = "Price", Type = DevExpress.XtraExport.Helpers.SummaryItemType.Sum });
            grid.TotalSummaries.Add(new GridColumnSummary() { FieldName = "Price", Type = DevExpress.XtraExport.Helpers.SummaryItemType.Sum });
            grid.ItemsSource = new List<Item>() {
                new Item() { Name = "Pen", Category = "B", Price = 5 },
                new Item() { Name = "Cup", Category = "A", Price = 10 },
                new Item() { Name = "Mug", Category = "A", Price = 20 }
            };
            var writer = new StringWriter();
            grid.ExportToCsv(writer);
            // Groups come out in ascending Category order, A before B, although B's item is first
            // in the list; A's sum is 10 + 20 = 30, B's is 5, and the total line of 35 comes last.
            Assert.Equal(new[] { "Name,Category,Price", "Category: A", "Cup,A,10", "Mug,A,20", ",,Sum=30", "Category: B", "Pen,B,5", ",,Sum=5", ",,Sum=35" },
                writer.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }
        [Fact]
        public void ExportWritesShownTextsAndLeavesOutSummariesWithoutColumn() {
            DevExpress.Mobile.Forms.Init();
            var grid = new GridControl();
            grid.Columns.Add(new TextColumn() { FieldName = "Name" });
            // The picker maps value 5 to the entry whose Id is 5, so the export writes its Text,
            // Five, instead of 5.
            grid.Columns.Add(new PickerColumn() { FieldName = "Price", ItemsSource = new[] { new { Id = 5, Text = "Five" } }, DisplayMember = "Text", ValueMember = "Id" });
            // Category has no column in this grid, so the expected output holds no line for this
            // Count.
            grid.TotalSummaries.Add(new GridColumnSummary() { FieldName = "Category", Type = DevExpress.XtraExport.Helpers.SummaryItemType.Count });
            grid.ItemsSource = new List<Item>() { new Item() { Name = "Pen", Category = "B", Price = 5 } };
            var writer = new StringWriter();
            grid.ExportToCsv(writer);
            Assert.Equal(new[] { "Name,Price", "Pen,Five" }, writer.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
