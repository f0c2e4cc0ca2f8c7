/*
 * Holds the grid's look as one shared ThemeBase reached through ThemeManager.Theme, whose
 * customizers each carry colours and a ThemeFontAttributes for one kind of grid part: plain cells,
 * editors, the auto-filter panel, the load-more view, headers, group rows and total summaries.
 * Readers take the current theme from the static property, so assigning a new ThemeBase, or a new
 * customizer on it, changes what every later reader gets. The customizers also place a child view
 * inside the rectangle a row gives it, by calling View.Layout with a slightly trimmed rectangle.
 */
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Theme {
    public static class ThemeManager {
        /// <summary>
        /// Created once per app domain, when the class is first used; the setter replaces it
        /// without copying any settings from the old theme.
        /// </summary>
        static ThemeBase theme = new ThemeBase();
        public static ThemeBase Theme { get { return theme; } set { theme = value; } }
    }
    /// <summary>
    /// A font with its colour, applied to labels and editors.
    /// </summary>
    public class ThemeFontAttributes {
        /// <summary>
        /// Attributes is not set here, so it keeps FontAttributes' default until it is assigned.
        /// </summary>
        public ThemeFontAttributes(double size, Color color) {
            Size = size;
            Color = color;
        }
        public double Size { get; set; }
        public FontAttributes Attributes { get; set; }
        public Color Color { get; set; }
        /// <summary>
        /// Builds a new Font on each read from Size and Attributes only; Color is not part of it.
        /// </summary>
        public Font FontObject { get { return Font.SystemFontOfSize(Size, Attributes); } }
        /// <summary>
        /// Public entry point for labels; the other views go through the internal ApplyTo.
        /// </summary>
        public void ApplyToLabel(Label label) {
            ApplyTo(label);
        }
        /// <summary>
        /// Label, Entry, Picker and DatePicker share the font and text colour properties.
        /// </summary>
        internal void ApplyTo(View view) {
            view.SetValue(Label.FontSizeProperty, Size);
            view.SetValue(Label.FontAttributesProperty, Attributes);
            view.SetValue(Label.TextColorProperty, Color);
        }
    }
    public class CellCustomizer {
        public Color BackgroundColor { get; set; } = Color.White;
        public Color SelectionColor { get; set; } = Color.FromRgb(0xD0, 0xE4, 0xF7);
        public Color BorderColor { get; set; } = Color.FromRgb(0xDD, 0xDD, 0xDD);
        /// <summary>
        /// Each customizer gets its own ThemeFontAttributes object, so changing one customizer's
        /// Font.Size leaves the others' fonts unchanged.
        /// </summary>
        public ThemeFontAttributes Font { get; set; } = new ThemeFontAttributes(14, Color.Black);
        /// <summary>
        /// For itemRect (10, 0, 100, 40), a cell that is not last is laid out at (10, 0, 99, 39)
        /// and the last cell at (10, 0, 100, 39).
        /// </summary>
        public void LocateCellViewInRow(View item, Rectangle itemRect, bool isFirst, bool isLast, bool isLeftFixedColumnBorder, bool isRightFixedColumnBorder) {
            // One unit of the row's background stays between cells as the grid line.
            item.Layout(new Rectangle(itemRect.X, itemRect.Y, isLast ? itemRect.Width : itemRect.Width - 1, itemRect.Height - 1));
        }
    }
    /// <summary>
    /// Keeps every cell colour and the cell Font, and adds editor colours and a separate
    /// form-editor font whose default size is 16 rather than 14.
    /// </summary>
    public class EditorCustomizer : CellCustomizer {
        public Color EditorBackgroundColor { get; set; } = Color.White;
        public Color UnfocusedCellHighlighting { get; set; } = Color.FromRgb(0xEE, 0xF4, 0xFB);
        public ThemeFontAttributes FormEditorsFont { get; set; } = new ThemeFontAttributes(16, Color.Black);
    }
    public class AutoFilterPanelCustomizer : CellCustomizer {
        /// <summary>
        /// Passes every argument on unchanged, so panel content is trimmed exactly as a row cell
        /// is.
        /// </summary>
        public void LocateContentInPanel(View item, Rectangle itemRect, bool isFirst, bool isLast, bool isLeftFixedColumnBorder, bool isRightFixedColumnBorder) {
            LocateCellViewInRow(item, itemRect, isFirst, isLast, isLeftFixedColumnBorder, isRightFixedColumnBorder);
        }
    }
    /// <summary>
    /// Only getters are required; LoadMoreViewCustomizer gets BorderColor, BackgroundColor and Font
    /// from CellCustomizer.
    /// </summary>
    public interface ILoadMoreViewCustomizer {
        Color ActivityViewColor { get; }
        Color BorderColor { get; }
        Color BackgroundColor { get; }
        ThemeFontAttributes Font { get; }
        void LocateViewInRow(View item, Rectangle itemRect);
    }
    public class LoadMoreViewCustomizer : CellCustomizer, ILoadMoreViewCustomizer {
        public Color ActivityViewColor { get; set; } = Color.Gray;
        public void LocateViewInRow(View item, Rectangle itemRect) {
            // Unlike LocateCellViewInRow, this moves the view down by one and keeps the full
            // width: (0, 200, 320, 50) becomes (0, 201, 320, 49).
            item.Layout(new Rectangle(itemRect.X, itemRect.Y + 1, itemRect.Width, itemRect.Height - 1));
        }
    }
    /// <summary>
    /// Each instance builds new customizer objects, so two themes never share a customizer unless
    /// one is assigned to both.
    /// </summary>
    public class ThemeBase {
        public CellCustomizer CellCustomizer { get; set; } = new CellCustomizer();
        public EditorCustomizer EditorCustomizer { get; set; } = new EditorCustomizer();
        public AutoFilterPanelCustomizer AutoFilterPanelCustomizer { get; set; } = new AutoFilterPanelCustomizer();
        /// <summary>
        /// Typed as the interface, so a replacement does not have to derive from CellCustomizer.
        /// </summary>
        public ILoadMoreViewCustomizer LoadMoreViewCustomizer { get; set; } = new LoadMoreViewCustomizer();
        /// <summary>
        /// The header, group-row and total-summary customizers are separate CellCustomizer
        /// instances that differ only in background colour; the header and total summary start with
        /// equal colours but are still distinct objects.
        /// </summary>
        public CellCustomizer HeaderCustomizer { get; set; } = new CellCustomizer() { BackgroundColor = Color.FromRgb(0xF2, 0xF2, 0xF2) };
        public CellCustomizer GroupRowCustomizer { get; set; } = new CellCustomizer() { BackgroundColor = Color.FromRgb(0xE8, 0xE8, 0xE8) };
        public CellCustomizer TotalSummaryCustomizer { get; set; } = new CellCustomizer() { BackgroundColor = Color.FromRgb(0xF2, 0xF2, 0xF2) };
    }
}
