/*
 * Routes grid gestures. A tap is tried against the grid's command bindings first, and only
 * gestures not used there reach the base handler's state machine, whose default state is
 * DefaultGridGestureHandlerState. For a tap, the hit info is found and the tapped column and row
 * are stored on the control as CommandColumn and CommandRowIndex. The binding found for the
 * element type and gesture then names a command, which the control creates and runs.
 */
using Xamarin.Forms;
using DevExpress.Mobile.Core;
using DevExpress.Mobile.DataGrid.Commands;
using DevExpress.Utils.Commands;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class GridGestureHandler : ControlGestureHandler<GridControl> {
        public GridGestureHandler(GridControl control)
            : base(control) {
        }
        protected override ControlGestureHandlerState<GridControl> CreateDefaultState() {
            return new DefaultGridGestureHandlerState(this);
        }

        public override bool HandleGesture(Gesture gesture, GestureData data) {
            if(TryHandleCommandBinding(gesture, data))
                return true;

            return base.HandleGesture(gesture, data);
        }
        bool TryHandleCommandBinding(Gesture gesture, GestureData data) {
            TapGestureData tapData = data as TapGestureData;

            if(tapData == null)
                return false;

            return ExecuteCommand(gesture, HitInfoHelper.GetHitInfo(Control, data.AffectedView, tapData.Location));
        }
        /// <summary>
        /// When the control rejects the tap, this returns true without running anything, which also
        /// keeps the base handler from seeing the tap. CommandColumn and CommandRowIndex are set
        /// before the binding lookup, even when no binding is found.
        /// </summary>
        internal bool ExecuteCommand(Gesture gesture, GridHitInfo hitInfo) {
            if (hitInfo == null)
                return false;
            if (!Control.CheckExecuteTapEventPossibility(hitInfo))
                return true;
            if(hitInfo.CellInfo == null)
                return false;
            Control.CommandColumn = hitInfo.CellInfo.Column;
            Control.CommandRowIndex = hitInfo.RowHandle;
            GestureCommandBinding binding = Control.CommandBindings.Find(hitInfo.GridElementType, gesture);
            if(binding == null) return false;
            return ExecuteCommand(binding.CommandId, hitInfo);
        }

        /// <summary>
        /// Gesture commands get the hit info through a command UI state and run with ForceExecute;
        /// other commands run with plain Execute. True means the command ran. False lets the
        /// gesture fall through to the base handler.
        /// </summary>
        bool ExecuteCommand(GridCommandId commandId, GridHitInfo hitInfo) {
            DevExpress.Utils.Commands.Command command = Control.CreateCommand(commandId);
            if(command == null)
                return false;
            GridGestureCommand gestureCommand = command as GridGestureCommand;
            if(gestureCommand != null) {
                if(gestureCommand.CanExecute()) {
                    DefaultValueBasedCommandUIState<GridHitInfo> state = new DefaultValueBasedCommandUIState<GridHitInfo>();
                    state.Value = hitInfo;
                    gestureCommand.ForceExecute(state);
                    return true;
                }
                return false;
            }
            if(command.CanExecute()) {
                command.Execute();
                return true;
            }
            return false;
        }
    }
}
