/*
 * Defines a Grid subclass with no members beyond an empty constructor.
 */
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
	public class CellConditionalFormattingLayer : Grid {
		public CellConditionalFormattingLayer() {
		}
	}
}
