/*
 * Cell view, marked obsolete and hidden from designers, that reports toggles of a SwitchControl.
 * When Content is set, it records the switch's current state and listens to Toggled. Real changes
 * are passed to toggledHandler along with the old and new values.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using DevExpress.Compatibility.System.ComponentModel;

namespace DevExpress.Mobile.DataGrid.Internal {
	[Obsolete]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public class SwitchCellView : CellView {
		public SwitchCellView() {
			BatchBegin();
			this.InputTransparent = false;
			BatchCommit();
		}
		bool oldValue = false;
		public SwitchToggledHandler toggledHandler;
		protected override void OnPropertyChanged(string propertyName) {
			base.OnPropertyChanged(propertyName);
			// oldValue is captured when the switch is assigned, so the first toggle compares
			// against its starting state.
			if (propertyName == "Content" && Content != null) {
				oldValue = (this.Content as SwitchControl).IsToggled;
				(this.Content as SwitchControl).Toggled += OnSwitchToggled;
			}
		}
		void OnSwitchToggled(object sender, ToggledEventArgs e) {
			// A toggle that repeats the stored value is ignored.
			if(oldValue == e.Value) {
				return;
			}
			if (Content != null && CellData != null && toggledHandler != null) {
				toggledHandler(this, oldValue, e.Value);
			}
			// The stored state advances even when no handler runs, so the next comparison uses the
			// latest value.
			oldValue = e.Value;
		}
	}
}
