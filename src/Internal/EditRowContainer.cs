/*
 * Presents one row in edit mode, with cell views created by the row content provider. Each
 * CellView's editor focus changes repaint the row: the focused cell gets the editor background and
 * the others get the unfocused highlight. Focus handlers are attached as cells enter the content
 * and detached as they leave or are hidden. TakeInput focuses the cell index passed to the
 * constructor.
 */
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
	public class EditRowContainer : RowContainer, IRowContentProviderDelegate {
		int StartEditedCellIndex { get; set; }
		public EditRowContainer(IRowContentProvider rowContentPresenter, int rowHandle, ISelectedRowHandleProvider selectedRowHandleProvider, int editedCellIndex)
			: base(rowContentPresenter, rowHandle, selectedRowHandleProvider) {
			this.BackgroundColor = Color.Transparent;
			rowContentPresenter.RegisterDelegate(this);
			// Kept so that a later TakeInput call can focus this cell.
			StartEditedCellIndex = editedCellIndex;
		}
		void FocusCell(int cellIndex) {
			// Only EditCellView cells can take focus; for any other kind of cell the call does
			// nothing.
			var cell = Cells[cellIndex] as EditCellView;
			if (cell != null) {
				cell.TakeInput();
			}
		}
		void OnCellIsFocusedChanged(object sender, System.EventArgs e) {
			UpdateCellsBackground();
		}
		void UpdateCellsBackground() {
			foreach (var item in Cells) {
				if (item != null) {
					var cell = item as CellView;
					if (cell != null) {
						// Both the cell and its editor are painted, so the colour change covers
						// the whole cell area.
						if (cell.Editor.IsFocused) {
							cell.BackgroundColor = CurrentTheme.EditorCustomizer.EditorBackgroundColor;
							cell.Editor.BackgroundColor = CurrentTheme.EditorCustomizer.EditorBackgroundColor;
						} else {
							cell.BackgroundColor = CurrentTheme.EditorCustomizer.UnfocusedCellHighlighting;
							cell.Editor.BackgroundColor = CurrentTheme.EditorCustomizer.UnfocusedCellHighlighting;
						}
					} else {
						// Items that are not CellView always get the unfocused highlight.
						item.BackgroundColor = CurrentTheme.EditorCustomizer.UnfocusedCellHighlighting;
					}
				}
			}
		}
		protected override BaseCellView GetCellView(int cellIndex) {
			return RowContentProvider.CreateView(cellIndex);
		}
		void SubscribeCellView(View item) {
			var cell = item as CellView;
			if (cell != null) {
				// Every CellView added to the row reports its editor focus changes here.
				cell.Editor.IsFocusedChanged += OnCellIsFocusedChanged;
			}
		}
		void UnsubscribeCellView(View item) {
			var cell = item as CellView;
			if (cell != null) {
				cell.Editor.IsFocusedChanged -= OnCellIsFocusedChanged;
			}
		}
		protected override void AddChildToContent(View item) {
			base.AddChildToContent(item);
			SubscribeCellView(item);
		}
		protected override void RemoveChildFromContent(View item) {
			base.RemoveChildFromContent(item);
			UnsubscribeCellView(item);
		}
		protected override void AddScrollCellToContent(BaseCellView cell) {
			base.AddScrollCellToContent(cell);
			SubscribeCellView(cell);
		}
		protected override void HideScrollCell(BaseCellView cell) {
			base.HideScrollCell(cell);
			UnsubscribeCellView(cell);
		}
		protected override void CustomizeAndLocateItem(View item, Rectangle itemRect, bool isFirst, bool isLast, bool isLeftFixedColumnBorder, bool isRightFixedColumnBorder) {
			// Every item starts with the editor background; ArrangeFinished then recolours each
			// cell by its focus.
			item.BackgroundColor = CurrentTheme.EditorCustomizer.EditorBackgroundColor;
			CurrentTheme.EditorCustomizer.LocateCellViewInRow(item, itemRect, isFirst, isLast, isLeftFixedColumnBorder, isRightFixedColumnBorder);
		}

		protected override void ArrangeFinished() {
			base.ArrangeFinished();
			// Runs after arrangement so that newly placed cells get the colour matching their
			// focus.
			UpdateCellsBackground();
		}

		protected override void UnsubscribeCellsEvents() {
			base.UnsubscribeCellsEvents();
			// Each item is cast to BaseCellView before its focus handler is detached.
			foreach (BaseCellView item in Cells) {
				UnsubscribeCellView(item);
			}
		}
		public void TakeInput() {
			FocusCell(StartEditedCellIndex);
		}

		void IRowContentProviderDelegate.ContentInvalidated(bool hardDropCaches, bool softDropCaches) {
			// A content invalidation rebuilds the whole layout; the cache flags are not used here.
			RecreateLayout();
		}
		void IRowContentProviderDelegate.ContentArranged() {
			ArrangeChildren();
		}
		void IRowContentProviderDelegate.ContentUpdated() {
			UpdateLayout();
		}
	}
}
