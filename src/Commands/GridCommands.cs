/*
 * Links gestures on grid elements to command ids through GestureCommandBinding entries, which Find
 * looks up by element type and gesture. GridGestureCommand carries out one command id against the
 * grid. It takes the target column and row from the grid's CommandColumn and CommandRowIndex, and
 * the hit info from the UI state passed to ForceExecute.
 */
using System.Collections.ObjectModel;
using DevExpress.Data;
using DevExpress.Mobile.Core;
using DevExpress.Mobile.DataGrid.Internal;
using DevExpress.Utils.Commands;

namespace DevExpress.Mobile.DataGrid.Commands {
    public enum GridCommandId { None, SortColumn, ToggleGroupExpanded, RowTap, RowDoubleTap, SwipeButtonTap }
    public class GestureCommandBinding {
        public GestureCommandBinding(GridElementType elementType, Gesture gesture, GridCommandId commandId) {
            ElementType = elementType;
            Gesture = gesture;
            CommandId = commandId;
        }
        public GridElementType ElementType { get; private set; }
        public Gesture Gesture { get; private set; }
        public GridCommandId CommandId { get; private set; }
    }
    public class GestureCommandBindingCollection : Collection<GestureCommandBinding> {
        /// <summary>
        /// Returns the first binding with both the same element type and the same gesture, or null
        /// if none matches. A later duplicate pair is never found.
        /// </summary>
        public GestureCommandBinding Find(GridElementType elementType, Gesture gesture) {
            foreach(GestureCommandBinding binding in this) {
                if(binding.ElementType == elementType && binding.Gesture == gesture)
                    return binding;
            }
            return null;
        }
    }
    /// <summary>
    /// Runs one of the grid's commands on the element that a gesture hit.
    /// </summary>
    public class GridGestureCommand : Command {
        readonly GridControl grid;
        public GridGestureCommand(GridControl grid, GridCommandId commandId) {
            this.grid = grid;
            CommandId = commandId;
        }
        public GridCommandId CommandId { get; private set; }
        public override void ForceExecute(ICommandUIState state) {
            // The state must be a DefaultValueBasedCommandUIState<GridHitInfo>; any other type
            // throws InvalidCastException here. Only SwipeButtonTap uses the hit info.
            GridHitInfo hitInfo = ((DefaultValueBasedCommandUIState<GridHitInfo>)state).Value;
            // Null when no column is under the command. RowTap and RowDoubleTap pass it on as is.
            string fieldName = grid.CommandColumn != null ? grid.CommandColumn.FieldName : null;
            switch(CommandId) {
                case GridCommandId.SortColumn:
                    // Ascending becomes Descending; None and Descending both become Ascending.
                    // This case needs CommandColumn to be set, or it throws
                    // NullReferenceException.
                    grid.CommandColumn.SortOrder = grid.CommandColumn.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
                    break;
                case GridCommandId.ToggleGroupExpanded:
                    if(grid.IsGroupCollapsed(grid.CommandRowIndex))
                        grid.ExpandGroup(grid.CommandRowIndex);
                    else
                        grid.CollapseGroup(grid.CommandRowIndex);
                    break;
                case GridCommandId.RowTap:
                    // The selection changes before RowTap is raised, so handlers already see the
                    // new SelectedRowHandle.
                    grid.SelectedRowHandle = grid.CommandRowIndex;
                    grid.RaiseRowTap(new RowTapEventArgs(grid.CommandRowIndex, fieldName));
                    break;
                case GridCommandId.RowDoubleTap:
                    RowDoubleTapEventArgs e = new RowDoubleTapEventArgs(grid.CommandRowIndex, fieldName);
                    grid.RaiseRowDoubleTap(e);
                    // A RowDoubleTap handler that sets Handled keeps the editor closed. CommandId
                    // None matches no case and does nothing.
                    if(!e.Handled)
                        grid.ShowEditor(grid.CommandRowIndex, fieldName);
                    break;
                case GridCommandId.SwipeButtonTap:
                    grid.RaiseSwipeButtonClick(hitInfo);
                    break;
            }
        }
    }
}
