/*
 * Builds the read-only display cell for each grid column type by visiting the column. Text, number
 * and date columns get labels, pickers a lookup label, switches a read-only check editor, template
 * columns a template cell and image columns an aspect-fit image. Create returns a new cell, and
 * ResetCellSettings reconfigures a cell passed in when it already has the type the column needs.
 * State for one call lives on a single static instance: the entry point sets Cell and
 * UseFormEditorsFont and visits, and ResetCellSettings clears Cell and Result afterwards.
 */
using Xamarin.Forms;
namespace DevExpress.Mobile.DataGrid.Internal {
    public class ColumnCellFactory : IGridColumnVisitor {
        static readonly ColumnCellFactory factory = new ColumnCellFactory();
        public static IBaseEdit Create(GridColumn column) {
            // Passes false, so cells built this way do not take the form-editors font.
            return Create(column, false);
        }
        public static IBaseEdit Create(GridColumn column, bool useFormEditorsFont) {
            // Cell is not set here; it is null between calls because ResetCellSettings clears it,
            // so each Visit below makes a new cell.
            factory.Result = null;
            factory.UseFormEditorsFont = useFormEditorsFont;
            column.Visit(factory);
            return factory.Result;
        }
        public static void ResetCellSettings(IBaseEdit cell, GridColumn column) {
            ResetCellSettings(cell, column, false);
        }
        /// <summary>
        /// A cell of another type than the column's is left as it is.
        /// </summary>
        public static void ResetCellSettings(IBaseEdit cell, GridColumn column, bool useFormEditorsFont) {
            factory.Cell = cell;
            factory.UseFormEditorsFont = useFormEditorsFont;
            column.Visit(factory);
            factory.Cell = null;
            factory.Result = null;
        }
        IBaseEdit Result { get; set; }
        bool UseFormEditorsFont { get; set; }
        IBaseEdit Cell { get; set; }
        void IGridColumnVisitor.Visit(SwitchColumn column) {
            // The as-cast accepts subclasses of the target type too, unlike the exact-type check
            // used by the editor factories.
            var result = Cell as CheckBaseEdit ?? new CheckBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            // Switch cells show the value but cannot be toggled.
            result.IsReadOnly = true;
            result.Column = column;
            Result = result;
        }
        void IGridColumnVisitor.Visit(TextColumn column) {
            var result = Cell as LabelBaseEdit ?? new LabelBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            Result = result;
        }
        void IGridColumnVisitor.Visit(NumberColumn column) {
            var result = Cell as LabelBaseEdit ?? new LabelBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            // Number, picker and date cells keep their text on one line.
            result.LineBreakMode = LineBreakMode.NoWrap;
            Result = result;
        }
        void IGridColumnVisitor.Visit(PickerColumn column) {
            var result = Cell as LookupLabelBaseEdit ?? new LookupLabelBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            result.LineBreakMode = LineBreakMode.NoWrap;
            Result = result;
        }
        void IGridColumnVisitor.Visit(TemplateColumn column) {
            var result = Cell as TemplateBaseEdit ?? new TemplateBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            Result = result;
        }
        void IGridColumnVisitor.Visit(DateColumn column) {
            var result = Cell as LabelBaseEdit ?? new LabelBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            result.LineBreakMode = LineBreakMode.NoWrap;
            Result = result;
        }
        void IGridColumnVisitor.Visit(ImageColumn column) {
            var result = Cell as ImageBaseEdit ?? new ImageBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            result.Aspect = Aspect.AspectFit;
            Result = result;
        }
    }
}
