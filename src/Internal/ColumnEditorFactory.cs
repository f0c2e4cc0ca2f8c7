/*
 * Builds the editable in-cell editor for each grid column type by visiting the column and mapping
 * each column type to a matching edit control. Create routes read-only columns to
 * ColumnCellFactory, so they get display cells instead of editors. ResetCellSettings reconfigures
 * an existing cell, but the exact-type helper replaces a cell of a different type with a new
 * editor that is dropped when Result is cleared, so only a matching cell is changed. Per-call
 * state sits on one shared static instance, and ResetCellSettings clears cell and Result when
 * done.
 */
using Xamarin.Forms;
namespace DevExpress.Mobile.DataGrid.Internal {
    public class ColumnEditorFactory : IGridColumnVisitor {
        static readonly ColumnEditorFactory factory = new ColumnEditorFactory();
        public static IBaseEdit Create(GridColumn column) {
            return Create(column, false);
        }
        public static IBaseEdit Create(GridColumn column, bool useFormEditorsFont) {
            // The read-only check happens only here; ResetCellSettings visits this factory
            // whatever the column's read-only state.
            if(column.ActualIsReadOnly)
                return ColumnCellFactory.Create(column, useFormEditorsFont);
            // cell is not reset here; it is null between calls because ResetCellSettings clears
            // it, so each Visit creates a new editor.
            factory.Result = null;
            factory.UseFormEditorsFont = useFormEditorsFont;
            column.Visit(factory);
            return factory.Result;
        }

        public static void ResetCellSettings(IBaseEdit cell, GridColumn column) {
            ResetCellSettings(cell, column, false);
        }

        public static void ResetCellSettings(IBaseEdit cell, GridColumn column, bool useFormEditorsFont) {
            factory.cell = cell;
            factory.UseFormEditorsFont = useFormEditorsFont;
            column.Visit(factory);
            factory.cell = null;
            factory.Result = null;
        }

        IBaseEdit Result { get; set; }
        bool UseFormEditorsFont { get; set; }
        IBaseEdit cell;

        void IGridColumnVisitor.Visit(SwitchColumn column) {
            // Sets cell to null unless it is exactly a CheckBaseEdit, so the ternary below builds
            // a new editor whenever the offered cell has another type; every Visit below follows
            // this pattern.
            CheckCellTypeHelper.CheckCellType(ref cell, typeof(CheckBaseEdit));
            var result = cell != null ? cell as CheckBaseEdit : new CheckBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            Result = result;
        }
        void IGridColumnVisitor.Visit(TextColumn column) {
            CheckCellTypeHelper.CheckCellType(ref cell, typeof(TextBaseEdit));
            var result = cell != null ? cell as TextBaseEdit : new TextBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            Result = result;
        }
        void IGridColumnVisitor.Visit(NumberColumn column) {
            CheckCellTypeHelper.CheckCellType(ref cell, typeof(NumberBaseEdit));
            var result = cell != null ? cell as NumberBaseEdit : new NumberBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            Result = result;
        }
        void IGridColumnVisitor.Visit(PickerColumn column) {
            CheckCellTypeHelper.CheckCellType(ref cell, typeof(PickerBaseEdit));
            var result = cell != null ? cell as PickerBaseEdit : new PickerBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            Result = result;
        }
        /// <summary>
        /// Template columns get an editable template editor here, unlike the display-only
        /// TemplateBaseEdit that ColumnCellFactory uses.
        /// </summary>
        void IGridColumnVisitor.Visit(TemplateColumn column) {
            CheckCellTypeHelper.CheckCellType(ref cell, typeof(EditableTemplateBaseEdit));
            var result = cell != null ? cell as EditableTemplateBaseEdit : new EditableTemplateBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            Result = result;
        }
        void IGridColumnVisitor.Visit(DateColumn column) {
            CheckCellTypeHelper.CheckCellType(ref cell, typeof(DateBaseEdit));
            var result = cell != null ? cell as DateBaseEdit : new DateBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            Result = result;
        }
        void IGridColumnVisitor.Visit(ImageColumn column) {
            CheckCellTypeHelper.CheckCellType(ref cell, typeof(ImageBaseEdit));
            var result = cell != null ? cell as ImageBaseEdit : new ImageBaseEdit();
            ((IBaseEdit)result).UseFormEditorsFont = factory.UseFormEditorsFont;
            result.Column = column;
            // Images are scaled to fit the cell while keeping their proportions.
            result.Aspect = Aspect.AspectFit;
            Result = result;
        }
    }
}
