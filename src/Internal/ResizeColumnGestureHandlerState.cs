/*
 * Gesture state that resizes a column with a pinch. The column under the pinch centre is picked
 * when the scale starts. Each scale step changes its width by the change in horizontal span, and
 * then the grid rearranges its columns. The state returns to default when the scale or a
 * horizontal drag ends; until then, drag steps are taken and ignored.
 */
using System.Collections.Generic;
using DevExpress.Mobile.Core;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class ResizeColumnGestureHandlerState : ControlGestureHandlerState<GridControl> {
        GridColumn resizingColumn;

        public ResizeColumnGestureHandlerState(GridGestureHandler handler)
            : base(handler) {
        }
        public IReadOnlyList<GridColumn> VisibleColumns { get { return Control.VisibleColumns; } }

        public override bool OnHorisontalDrag(DragGestureData data) {
            if(data.State == GestureState.Ended) {
                resizingColumn = null;
                Handler.SwitchToDefaultState();
                return true;
            }

            return true;
        }
        public override bool OnScale(ScaleGestureData data) {
            if(data.State == GestureState.Started) {
                GridHitInfo info = HitInfoHelper.GetHitInfo(Control, data.AffectedView, data.Center);
                if (info == null || info.CellInfo == null)
                    return false;
                resizingColumn = info.CellInfo.Column;
            }
            if(resizingColumn == null) return false;
            Control.isColumnResizing = true;
            // Example: ActualWidth 120 with the span going from 80 to 95 sets Width to 135; a
            // shrinking span gives a negative change. isColumnResizing is true only around this
            // update and RearrangeColumns.
            resizingColumn.Width = resizingColumn.ActualWidth + (data.CurrentSpan.X - data.PreviousSpan.X);
            Control.RearrangeColumns(data, resizingColumn);
            Control.isColumnResizing = false;

            if(data.State == GestureState.Ended) {
                resizingColumn = null;
                Handler.SwitchToDefaultState();
                return true;
            }

            return true;
        }
    }
}
