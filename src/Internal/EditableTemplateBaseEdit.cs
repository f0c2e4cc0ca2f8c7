/*
 * Builds a template cell's editor from the column's EditTemplate, falling back to its
 * DisplayTemplate. It rebuilds the editor on a column change only when the new column's templates
 * differ.
 */
using DevExpress.Mobile.DataGrid.Theme;
using Xamarin.Forms;
namespace DevExpress.Mobile.DataGrid.Internal {
    public class EditableTemplateBaseEdit : TemplateBaseEdit {
        protected override Xamarin.Forms.View CreateEditor() {
            // Column is expected to be set, and to carry a DisplayTemplate whenever EditTemplate
            // is null.
            if(Column.EditTemplate == null)
                return Column.DisplayTemplate.CreateContent() as View;
            return Column.EditTemplate.CreateContent() as View;
        }
        protected override void OnColumnChanged(GridColumn oldColumn) {
            base.OnColumnChanged(oldColumn);
            if(Column != null && !CompareColumnsTemplate(oldColumn as TemplateColumn, Column))
                ResetEditor();
        }

        /// <summary>
        /// Templates are compared by reference, and a missing column on either side counts as
        /// different, which forces a reset; if only one column has an EditTemplate, they differ.
        /// </summary>
        bool CompareColumnsTemplate(TemplateColumn column1, TemplateColumn column2) {
            if(column1 == null || column2 == null)
                return false;
            if(column1.EditTemplate == null && column2.EditTemplate == null)
                return column1.DisplayTemplate == column2.DisplayTemplate;
            return column1.EditTemplate == column2.EditTemplate;
        }
    }
}
