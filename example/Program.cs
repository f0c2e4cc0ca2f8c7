// Shows a grid of a few column kinds on a page through the stand-in platform and prints each row.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mobile.DataGrid;
using DevExpress.Mobile.DataGrid.Internal;
using Xamarin.Forms;

public class Order {
    public string Product { get; set; }
    public decimal Price { get; set; }
    public DateTime Date { get; set; }
    public bool Shipped { get; set; }
    public int Status { get; set; }
}

static class Program {
    static void Main() {
        DevExpress.Mobile.Forms.Init();
        // PickerColumn below matches each order's Status against Id and shows Name. Pen, with
        // Status 1, shows "Paid"; Desk keeps Status 0 and shows "New".
        var statuses = new[] { new { Id = 0, Name = "New" }, new { Id = 1, Name = "Paid" } };
        var grid = new GridControl {
            ItemsSource = new List<Order> {
                new Order { Product = "Pen", Price = 1.5m, Date = new DateTime(2024, 5, 1), Status = 1 },
                new Order { Product = "Desk", Price = 1249m, Date = new DateTime(2024, 5, 3), Shipped = true }
            }
        };
        grid.Columns.Add(new TextColumn { FieldName = "Product" });
        grid.Columns.Add(new NumberColumn { FieldName = "Price", DisplayFormat = "{0:N2}" });
        grid.Columns.Add(new DateColumn { FieldName = "Date", DisplayFormat = "{0:d MMM yyyy}" });
        grid.Columns.Add(new SwitchColumn { FieldName = "Shipped" });
        grid.Columns.Add(new PickerColumn { FieldName = "Status", ItemsSource = statuses, DisplayMember = "Name", ValueMember = "Id" });
        StandInPlatform.Platform.Show(new ContentPage { Content = grid });
        // Rows are ordered by Y so that output follows screen order rather than child order.
        // Single throws unless the tree holds exactly one RowsLayout. The Label texts of each row
        // are joined with " | ".
        foreach(View row in Descendants(grid).OfType<RowsLayout>().Single().Children.OrderBy(r => r.Y))
            Console.WriteLine(string.Join(" | ", Descendants(row).OfType<Label>().Select(l => l.Text)));
    }
    /// <summary>
    /// Walks the logical tree depth-first, each parent before its children, and leaves out the
    /// starting element itself.
    /// </summary>
    static IEnumerable<Element> Descendants(Element element) {
        return ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));
    }
}
