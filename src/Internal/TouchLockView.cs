/*
 * A BoxView subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class TouchLockView : BoxView {
    }
}
