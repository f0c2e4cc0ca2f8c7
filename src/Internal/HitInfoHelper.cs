namespace DevExpress.Mobile.DataGrid.Internal {
    using DevExpress.Mobile.Core;
    using Xamarin.Forms;

    public class HitInfoHelper {
        /// <summary>
        /// Returns null when no hit-test accessor is found for the view.
        /// </summary>
        public static GridHitInfo GetHitInfo(GridControl grid, View affectedView, Point location) {
            IHitTestAccess tets = grid.FindHitTestAccessor(affectedView);
            if(tets == null)
                return null;
            return tets.HitTest(location);
        }

    }
}
