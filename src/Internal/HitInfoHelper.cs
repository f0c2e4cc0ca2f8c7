/*
 * Hit-tests a point in a grid view through the hit-test accessor the grid finds for that view, and
 * returns null when there is none.
 */
namespace DevExpress.Mobile.DataGrid.Internal {
    using DevExpress.Mobile.Core;
    using Xamarin.Forms;

    public class HitInfoHelper {
        public static GridHitInfo GetHitInfo(GridControl grid, View affectedView, Point location) {
            IHitTestAccess hitTestAccessor = grid.FindHitTestAccessor(affectedView);
            if(hitTestAccessor == null)
                return null;
            return hitTestAccessor.HitTest(location);
        }

    }
}
