/*
 * Cell view that exposes its editor: it reads the edited value, moves focus into or out of the
 * editor, and loads the cell's value into it.
 */
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
	public class EditCellView : CellView {
		public EditCellView() {
			BatchBegin();
			// The cell must accept input so that touches reach its editor.
			this.InputTransparent = false;
			BatchCommit();
		}
		public object GetCurrentValue() {
			if(Editor == null) {
				return null;
			}
			return Editor.EditValue;
		}
		public void TakeInput() {
			if (Editor != null) {
				Editor.IsFocused = true;
			}
		}
		public void ClearFocus() {
			if (Editor != null) {
				Editor.IsFocused = false;
			}
		}
		protected override void UpdateInternalControlContent() {
			if (CellData != null && Editor != null) {
				// Runs only when both cell data and an editor exist; otherwise the editor keeps
				// its previous value.
				Editor.EditValue = CellData.Value;
			}
		}
	}
}
