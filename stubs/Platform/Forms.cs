// Stand-in for the grid's platform part that DevExpress.Mobile.Forms.Init() names: marks the platform
// initialized and registers the gesture recognizer service that StandInPlatform.Platform's fingers use.
using DevExpress.Mobile.Core;
using DevExpress.Mobile.DataGrid.Internal;

namespace DevExpress.Mobile {
    public static class Forms {
        public static void Init() {
            StandInPlatform.Platform.Start();
            GridControlHelper.SetPlatformInitialized(true);
            GlobalServices.Instance.AddService<IGestureRecognizerService>(StandInPlatform.Platform.Gestures);
        }
    }
}
