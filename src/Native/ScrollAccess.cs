/*
 * Contracts between the grid and its scroll view: the delegate receives the offset and size, and
 * raises ScrolledTo to ask the scroll view to move.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Native {
    public interface IScrollViewDelegate {
        event EventHandler<ScrolledToEventArgs> ScrolledTo;
        void SetOffset(Point offset);
        void SetSize(Size size);
    }
    public interface IScrollAccess {
        Task ScrollToAsync(double x, double y, bool animated);
    }
    public class ScrolledToEventArgs : EventArgs {
        public ScrolledToEventArgs(Point offset) {
            Offset = offset;
        }
        public Point Offset { get; private set; }
    }
}
