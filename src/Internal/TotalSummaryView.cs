using DevExpress.Mobile.DataGrid.Utils;

namespace DevExpress.Mobile.DataGrid.Internal {
	public class TotalSummaryView : BaseCellView {
		TotalSummaryItemData ItemData { get; set; }
		LabelControl InternalLabel { get; set; }

		public TotalSummaryView(LabelControl contentLabel) {
			InternalLabel = contentLabel;
			Content = InternalLabel;
		}
		protected override void OnBindingContextChanged() {
			base.OnBindingContextChanged();
			// The previous item is no longer heard. For any other kind of context this is null and
			// the label keeps its previous text.
			if (ItemData != null)
				ItemData.PropertyChanged -= OnItemDataPropertyChanged;
			ItemData = BindingContext as TotalSummaryItemData;
			if (ItemData != null) {
				ItemData.PropertyChanged += OnItemDataPropertyChanged;
				InternalLabel.LabelText = ItemData.SummaryText;
			}
		}
		void OnItemDataPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			// The label update is queued rather than run inside the PropertyChanged call. It reads
			// ItemData when it runs, so it shows the text current at that moment, if there is an item.
			ActionDispatcher.BackgroudDispatcher.Equeue(() => {
				if (e.PropertyName == "SummaryText" && ItemData != null) {
					InternalLabel.LabelText = ItemData.SummaryText;
				}
			});
		}
		public override void UnsubscribeEvents() {
			var itemData = BindingContext as TotalSummaryItemData;
			if(itemData != null) itemData.UnsubscribeEvents();
		}
	}
}
