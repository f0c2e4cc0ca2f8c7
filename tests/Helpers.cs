using System;
using System.Collections.Generic;
using Xamarin.Forms;

// Reads the views under an element, as the tests read what a grid shows.
static class ElementTree {
    public static IEnumerable<T> Find<T>(Element element) {
        foreach(Element child in ((IElementController)element).LogicalChildren) {
            if(child is T)
                yield return (T)(object)child;
            foreach(T item in Find<T>(child))
                yield return item;
        }
    }
}
// A row of the grids that the view and editing tests show: one field per column kind.
public class Item {
    public int Id { get; set; }
    public string Name { get; set; }
    public decimal Price { get; set; }
    public DateTime Date { get; set; }
    public bool Active { get; set; }
    public int Kind { get; set; }
}
