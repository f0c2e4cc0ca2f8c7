/*
 * Idle gesture state of the grid. Taps are left unhandled. A scale that starts while
 * AllowResizeColumns is set switches the handler to column resizing, and a horizontal drag that
 * starts switches it to row dragging. In both cases the starting gesture data is passed on to the
 * new state, so that event is not lost.
 */
using DevExpress.Mobile.Core;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class DefaultGridGestureHandlerState : ControlGestureHandlerState<GridControl> {
        public DefaultGridGestureHandlerState(GridGestureHandler handler)
            : base(handler) {
        }
        public override bool OnSingleTap(TapGestureData data) {
            return false;
        }
        public override bool OnDoubleTap(TapGestureData data) {
            return false;
        }
        public override bool OnLongTap(TapGestureData data) {
            return false;
        }
        public override bool OnScale(ScaleGestureData data) {
            if(data.State == GestureState.Started && Control.AllowResizeColumns) {
                Handler.SwitchState(new ResizeColumnGestureHandlerState((GridGestureHandler)Handler));
                return Handler.State.OnScale(data);
            }
            return false;
        }
        public override bool OnHorisontalDrag(DragGestureData data) {
            if(data.State == GestureState.Started) {
                Handler.SwitchState(new DragRowGestureHandlerState((GridGestureHandler)Handler));
                return Handler.State.OnHorisontalDrag(data);
            }
            return false;
        }
    }
}
