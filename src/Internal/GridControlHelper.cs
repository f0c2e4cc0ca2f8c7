/*
 * Static pass-throughs that set GridControl's platform-initialized and renderer-loaded flags and
 * that register or unregister one grid's gesture handlers.
 */
namespace DevExpress.Mobile.DataGrid.Internal {
    public class GridControlHelper {

        public static void SetPlatformInitialized(bool value) {
            GridControl.PlatformInitialized = value;
        }

        public static void SetRendererLoaded(bool value) {
            GridControl.RendererLoaded = value;
        }

        public static void RegisterGestureHandlers(GridControl control) {
            control.RegisterGestureHandlers();
        }

        public static void UnregisterGestureHandlers(GridControl control) {
            control.UnregisterGestureHandlers();
        }
    }
}
