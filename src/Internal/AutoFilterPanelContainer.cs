/*
 * Shows one panel row of cell views supplied by a row content provider, and hides itself when the
 * provider reports a zero height for row 0. The provider drives the container through the delegate
 * callbacks registered in the constructor. Invalidation rebuilds the layout, arrangement
 * repositions the children and rechecks visibility, and an update refreshes the layout.
 */
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
	internal class AutoFilterPanelContainer : RowContainerBase, IRowContentProviderDelegate {
		protected override int ViewsCount {
			// There is one view per cell that the provider reports.
			get { return RowContentProvider.CellsCount; }
		}
		public AutoFilterPanelContainer(IRowContentProvider rowContentPresenter)
			: base(rowContentPresenter) {
			// Registering makes the provider's ContentInvalidated, ContentArranged and
			// ContentUpdated calls reach this container.
			rowContentPresenter.RegisterDelegate(this);
			BackgroundColor = CurrentTheme.AutoFilterPanelCustomizer.BorderColor;
			UpdateRowVisibility();
		}
		void IRowContentProviderDelegate.ContentInvalidated(bool hardDropCaches, bool softDropCaches) {
			RecreateLayout();
		}
		void IRowContentProviderDelegate.ContentArranged() {
			ArrangeChildren();
			// Visibility is rechecked after every arrange because the provider's row height may
			// have changed.
			UpdateRowVisibility();
		}
		void IRowContentProviderDelegate.ContentUpdated() {
			UpdateLayout();
		}

		void UpdateRowVisibility() {
			if (RowContentProvider.GetRowHeight(0) == 0)
				this.IsVisible = false;
			else
				this.IsVisible = true;
		}
		protected override BaseCellView GetCellView(int cellIndex) {
			return RowContentProvider.CreateView(cellIndex);
		}
		/// <summary>
		/// Left empty, so the cells' content comes only from the views the provider creates.
		/// </summary>
		protected override void UpdateCellData(BaseCellView cellView, int cellIndex) { }
		protected override Size GetCellSize(int cellIndex) {
			// The width comes from the provider for each cell, but the height is the provider's
			// value for index -1 rather than row 0.
			return new Size(RowContentProvider.GetCellWidth(cellIndex), RowContentProvider.GetRowHeight(-1));
		}
		protected override void CustomizeAndLocateItem(View item, Rectangle itemRect, bool isFirst, bool isLast, bool isLeftFixedColumnBorder, bool isRightFixedColumnBorder) {
			CurrentTheme.AutoFilterPanelCustomizer.LocateContentInPanel(item, itemRect, isFirst, isLast, isLeftFixedColumnBorder, isRightFixedColumnBorder);
		}

		internal override void UpdateTheme() {
			this.BackgroundColor = CurrentTheme.AutoFilterPanelCustomizer.BorderColor;
			RecreateLayout();
		}
		public void ClearFocus() {
			// Every child is cast to EditCellView, so any other kind of child makes this throw
			// InvalidCastException.
			foreach (var item in Children)
				((EditCellView)item).ClearFocus();
		}
	}
}
