/*
 * Builds the editor shown in a column's auto-filter row by visiting the column. It picks the
 * editor kind from the column type and, for template columns, from the bound property's type.
 * Create always builds a fresh editor, while ResetCellSettings offers an existing cell for reuse;
 * the helper drops that cell unless its type matches exactly, and a new editor is made instead.
 * Per-call state sits on one shared static instance, so each entry point sets Result and the
 * offered cell before visiting and returns Result afterward. Text, number and date editors apply
 * the filter through an ApplyAutoFilterCommand bound to the column.
 */
using System;
namespace DevExpress.Mobile.DataGrid.Internal {
    public class ColumnAutoFilterEditorFactory : IGridColumnVisitor {
        static readonly ColumnAutoFilterEditorFactory factory = new ColumnAutoFilterEditorFactory();
        public static IBaseEdit Create(GridColumn column) {
            factory.Result = null;
            factory.cell = null;
            return UpdateCellCore(column);
        }
        public static IBaseEdit ResetCellSettings(IBaseEdit cell, GridColumn column) {
            factory.Result = null;
            factory.cell = cell;
            return UpdateCellCore(column);
        }
        private static IBaseEdit UpdateCellCore(GridColumn column) {
            column.Visit(factory);
            return factory.Result;
        }
        /// <summary>
        /// Set by the Visit call for the column's type; image columns leave it null, so callers get
        /// no filter editor for them.
        /// </summary>
        IBaseEdit Result { get; set; }
        IBaseEdit cell;

        void IGridColumnVisitor.Visit(SwitchColumn column) {
            Result = CreateBooleanEditor(column);
        }
        void IGridColumnVisitor.Visit(TextColumn column) {
            Result = CreateTextEditor(column);
        }
        /// <summary>
        /// Number columns filter through a plain text editor, reusing an offered TextBaseEdit when
        /// its type matches.
        /// </summary>
        void IGridColumnVisitor.Visit(NumberColumn column) {
            CheckCellTypeHelper.CheckCellType(ref cell, typeof(TextBaseEdit));
            var editor = cell != null ? cell as TextBaseEdit : new TextBaseEdit();
            editor.Column = column;
            editor.Editor.TextChangedCommand = new ApplyAutoFilterCommand(column);
            Result = editor;
        }
        void IGridColumnVisitor.Visit(PickerColumn column) {
            CheckCellTypeHelper.CheckCellType(ref cell, typeof(PickerBaseEdit));
            var editor = cell != null ? cell as PickerBaseEdit : new PickerBaseEdit();
            editor.Column = column;
            // Picker columns get no filter command here; only Column and ShowAllItem are set on
            // the editor.
            editor.ShowAllItem = true;
            Result = editor;
        }
        void IGridColumnVisitor.Visit(TemplateColumn column) {
            // A DateTime property gets a date editor only for an Equals condition with a filter
            // mode other than DisplayText, and a bool property gets a check editor. Any other
            // DateTime case, any other type and a missing accessor all fall through to the text
            // editor; for example, a DateTime column filtered with a condition other than Equals
            // gets a TextBaseEdit.
            if(column.PropertyAccessor != null && column.PropertyAccessor.PropertyType == typeof(DateTime)) {
                if(column.AutoFilterCondition == DevExpress.Data.AutoFilterCondition.Equals && column.ColumnFilterMode != DevExpress.Data.ColumnFilterMode.DisplayText) {
                    Result = CreateDateEditor(column);
                    return;
                }
            }
            else if(column.PropertyAccessor != null && column.PropertyAccessor.PropertyType == typeof(bool)) {
                Result = CreateBooleanEditor(column);
                return;
            }
            Result = CreateTextEditor(column);
        }
        void IGridColumnVisitor.Visit(DateColumn column) {
            Result = CreateDateEditor(column);
        }
        void IGridColumnVisitor.Visit(ImageColumn column) {
            Result = null;
        }

        IBaseEdit CreateTextEditor(GridColumn column) {
            CheckCellTypeHelper.CheckCellType(ref cell, typeof(TextBaseEdit));
            var editor = cell != null ? cell as TextBaseEdit : new TextBaseEdit();
            editor.Column = column;
            editor.Editor.TextChangedCommand = new ApplyAutoFilterCommand(column);
            editor.Editor.SingleLine = true;

            return editor;
        }
        IBaseEdit CreateBooleanEditor(GridColumn column) {
            CheckCellTypeHelper.CheckCellType(ref cell, typeof(CheckBaseEdit));
            var editor = (cell != null ? cell as CheckBaseEdit : new CheckBaseEdit());
            editor.Column = column as SwitchColumn;
            editor.IsThreeState = true;
            // A reused cell drops the handler of the column it had, so a toggle filters only this
            // column.
            editor.CheckEdit.CheckedChanged -= editor.AutoFilterHandler;
            // Cleared while no handler is attached, so resetting a reused editor to the unset
            // state applies no filter.
            editor.CheckEdit.IsChecked = null;
            // Each toggle builds a new command for this column and runs it with the editor's
            // EditValue.
            editor.AutoFilterHandler = (s, e) => OnEditorCheckedIndexChanged(editor, new ApplyAutoFilterCommand(column));
            editor.CheckEdit.CheckedChanged += editor.AutoFilterHandler;
            return editor;
        }
        void OnEditorCheckedIndexChanged(IBaseEdit editor, ApplyAutoFilterCommand command) {
            command.Execute(editor.EditValue);
        }
        /// <summary>
        /// Columns whose filter mode is DisplayText get a text editor; every other mode gets a
        /// DXDateBaseEdit that applies the filter through its DateChangedCommand.
        /// </summary>
        IBaseEdit CreateDateEditor(GridColumn column) {
            if(column.ColumnFilterMode != DevExpress.Data.ColumnFilterMode.DisplayText) {
                CheckCellTypeHelper.CheckCellType(ref cell, typeof(DXDateBaseEdit));
                var editor = (cell != null ? cell as DXDateBaseEdit : new DXDateBaseEdit());
                editor.Column = column;
                editor.Editor.DateChangedCommand = new ApplyAutoFilterCommand(column);
                return editor;
            }
            else {
                CheckCellTypeHelper.CheckCellType(ref cell, typeof(TextBaseEdit));
                var editor = (cell != null ? cell as TextBaseEdit : new TextBaseEdit());
                editor.Column = column;
                editor.Editor.TextChangedCommand = new ApplyAutoFilterCommand(column);
                return editor;
            }
        }
    }
}
