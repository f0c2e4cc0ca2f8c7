/*
 * Gesture state that is active while a row is dragged sideways. It passes each drag step to
 * GridControl.DragRow and returns the handler to its default state when the drag ends. A scale
 * that starts here while column resizing is allowed takes over and switches to the resize state.
 */
using Xamarin.Forms;
using DevExpress.Mobile.Core;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class DragRowGestureHandlerState : ControlGestureHandlerState<GridControl> {
        public DragRowGestureHandlerState(GridGestureHandler handler)
            : base(handler) {
        }

        public override bool OnScale(ScaleGestureData data) {
            if(data.State == GestureState.Started && Control.AllowResizeColumns) {
                Handler.SwitchState(new ResizeColumnGestureHandlerState((GridGestureHandler)Handler));
                return Handler.State.OnScale(data);
            }
            return false;
        }

        /// <summary>
        /// The row handle is looked up only on Started; later steps pass 0 as the handle. A start
        /// with no hit-test target, or on a hit with no row (RowHandle int.MinValue), is left
        /// unhandled, and this state stays active.
        /// </summary>
        public override bool OnHorisontalDrag(DragGestureData data) {
            int handle = 0;
            if(data.State == GestureState.Started) {
                IHitTestAccess hit = Control.FindHitTestAccessor(data.AffectedView);
                if(hit == null)
                    return false;
                GridHitInfo info = hit.HitTest(data.Location);
                if (info == null || info.RowHandle == int.MinValue)
                    return false;
                handle = info.RowHandle;
            }
            Control.DragRow(handle, data.Distanse, data.State);

            if(data.State == GestureState.Ended)
                Handler.SwitchToDefaultState();

            return true;
        }
    }
}
