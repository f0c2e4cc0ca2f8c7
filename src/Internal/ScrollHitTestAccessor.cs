/*
 * Hit-tests the scrolling part of the grid through the row virtualizer. A hit on a group row takes
 * its column from the headers: the header container is hit-tested at the hit's X and the header's
 * own Y. A miss in the headers makes the whole result null.
 */
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    class ScrollHitTestAccessor : IHitTestAccess {
        readonly IHitTestAccess rowVirtualizer;
        readonly HeadersContainer headerContainer;

        public ScrollHitTestAccessor(IHitTestAccess rowVirtualizer, HeadersContainer headerContainer) {
            this.rowVirtualizer = rowVirtualizer;
            this.headerContainer = headerContainer;
        }
        public GridHitInfo HitTest(Point location) {
            GridHitInfo info = rowVirtualizer.HitTest(location);
            if(info != null && info.GridElementType == GridElementType.GroupRow) {
                Point point = new Point(info.Location.X, headerContainer.Bounds.Y);
                GridHitInfo headerHitInfo = ((IHitTestAccess)headerContainer).HitTest(point);
                if (headerHitInfo == null) {
                    return null;
                }
                return new GridHitInfo(info.RelativeView, info.Location, info.RowHandle, headerHitInfo.CellInfo, info.RowContainer, info.GridElementType);
            }
            return info;
        }
    }
}
