/*
 * Handles touch input for the grid. Command bindings map taps on headers, group rows, data rows
 * and swipe buttons to grid commands, and one shared GridGestureHandler is registered on the
 * headers and rows views through the gesture service. Dragging a row to the left reveals the
 * SwipeButtons. Only one row is open at a time, held in swipedRow, and a tap elsewhere first
 * closes it. Load-more and pull-to-refresh settings pass through to the scroll content and the
 * refresh view, and a column resize shares the remaining width among the other columns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DevExpress.Mobile.Core;
using DevExpress.Mobile.DataGrid.Commands;
using DevExpress.Mobile.DataGrid.Internal;
using DevExpress.Mobile.DataGrid.Utils;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid {
    /// <summary>
    /// Event data for SwipeButtonClick: the tapped row's handle and the info of the button that was
    /// tapped.
    /// </summary>
    public class SwipeButtonEventArgs : RowEventArgs {
        public SwipeButtonEventArgs(int rowHandle, SwipeButtonInfo buttonInfo) : base(rowHandle) {
            ButtonInfo = buttonInfo;
        }
        public SwipeButtonInfo ButtonInfo { get; private set; }
    }

    public partial class GridControl {
        GridGestureHandler gestureHandler;
        readonly List<SwipeButtonInfo> swipeButtons = new List<SwipeButtonInfo>();
        /// <summary>
        /// Button views made for the currently swiped row. The list is filled when a drag starts
        /// and emptied by CloseSwipedRow.
        /// </summary>
        readonly List<ILayoutCalculatorItem> shownSwipeButtons = new List<ILayoutCalculatorItem>();
        /// <summary>
        /// The row whose buttons are showing, or null when no row is open.
        /// </summary>
        RowContainer swipedRow;
        /// <summary>
        /// Sum of the button widths, capped at the row's width. The row can slide left no further
        /// than this.
        /// </summary>
        double swipeButtonsWidth;
        bool isLoadMoreEnabled;
        ICommand loadMoreCommand;
        bool isPullToRefreshEnabled;

        /// <summary>
        /// The buttons shown behind a row swiped to the left.
        /// </summary>
        public IList<SwipeButtonInfo> SwipeButtons { get { return swipeButtons; } }
        /// <summary>
        /// Both settings go to the scroll content together, so setting either one pushes the
        /// current pair of values.
        /// </summary>
        public bool IsLoadMoreEnabled { get { return isLoadMoreEnabled; } set { isLoadMoreEnabled = value; UpdateLoadMore(); } }
        public ICommand LoadMoreCommand { get { return loadMoreCommand; } set { loadMoreCommand = value; UpdateLoadMore(); } }
        /// <summary>
        /// The setter writes the field and the refresh view's AutoStartCommand to the same value.
        /// </summary>
        public bool IsPullToRefreshEnabled { get { return isPullToRefreshEnabled; } set { isPullToRefreshEnabled = pullToRefreshView.AutoStartCommand = value; } }
        public ICommand PullToRefreshCommand { get { return pullToRefreshView.PullToRefreshCommand; } set { pullToRefreshView.PullToRefreshCommand = value; } }
        public event EventHandler<SwipeButtonEventArgs> SwipeButtonClick;
        /// <summary>
        /// Raised when the rows are scrolled to the bottom while IsLoadMoreEnabled is set.
        /// </summary>
        public event EventHandler LoadMore;
        public event EventHandler PullToRefresh;
        /// <summary>
        /// Looked up on every use. It may be null, so each caller checks for null before
        /// registering or unregistering.
        /// </summary>
        IGestureRecognizerService GestureService { get { return GlobalServices.Instance.GetService<IGestureRecognizerService>(); } }

        /// <summary>
        /// Must run after InitializeViews, because it hooks events on scrollContentLayout and
        /// pullToRefreshView, which that method creates.
        /// </summary>
        void InitializeCommandBindings() {
            gestureHandler = new GridGestureHandler(this);
            commandBindings.Add(new GestureCommandBinding(GridElementType.ColumnHeader, Gesture.SingleTap, GridCommandId.SortColumn));
            commandBindings.Add(new GestureCommandBinding(GridElementType.GroupRow, Gesture.SingleTap, GridCommandId.ToggleGroupExpanded));
            commandBindings.Add(new GestureCommandBinding(GridElementType.DataRow, Gesture.SingleTap, GridCommandId.RowTap));
            commandBindings.Add(new GestureCommandBinding(GridElementType.DataRow, Gesture.DoubleTap, GridCommandId.RowDoubleTap));
            commandBindings.Add(new GestureCommandBinding(GridElementType.SwipeButton, Gesture.SingleTap, GridCommandId.SwipeButtonTap));
            // The inner events are raised again with the grid as sender.
            scrollContentLayout.LoadMore.LoadMoreStart += (s, e) => { if(LoadMore != null) LoadMore(this, e); };
            pullToRefreshView.PullToRefresh += (s, e) => { if(PullToRefresh != null) PullToRefresh(this, e); };
            // Auto start stays off until IsPullToRefreshEnabled is set to true.
            pullToRefreshView.AutoStartCommand = false;
        }
        void UpdateLoadMore() {
            scrollContentLayout.LoadMoreSettingsChanged(isLoadMoreEnabled, loadMoreCommand);
        }
        internal void RegisterGestureHandlers() {
            if(GestureService == null) return;
            GestureService.RegisterGestureHandler(headersContainer, gestureHandler);
            GestureService.RegisterGestureHandler(rowsLayout, gestureHandler);
        }
        internal void UnregisterGestureHandlers() {
            if(GestureService == null) return;
            GestureService.UnregisterGestureHandler(headersContainer);
            GestureService.UnregisterGestureHandler(rowsLayout);
        }
        /// <summary>
        /// Headers answer hit tests themselves and the rows layout gets a ScrollHitTestAccessor. A
        /// swipe button is hit-tested only while a row is swiped, and its hits carry that row's
        /// handle. Any other view yields null.
        /// </summary>
        internal IHitTestAccess FindHitTestAccessor(View view) {
            if(view == headersContainer)
                return headersContainer;
            if(view == rowsLayout)
                return new ScrollHitTestAccessor(rowsLayout, headersContainer);
            if(view is SwipeButton && swipedRow != null)
                return new SwipeButtonHitTestAccessor((SwipeButton)view, swipedRow.RowHandle);
            return null;
        }
        /// <summary>
        /// A tap while a row is swiped open only closes it, unless it hits one of its buttons.
        /// </summary>
        internal bool CheckExecuteTapEventPossibility(GridHitInfo hitInfo) {
            // No tap is run while a column is being resized.
            if(isColumnResizing)
                return false;
            if(swipedRow == null || hitInfo.GridElementType == GridElementType.SwipeButton)
                return true;
            // With a row swiped open, any tap that misses its buttons closes the row and is not
            // run.
            CloseSwipedRow();
            return false;
        }
        internal DevExpress.Utils.Commands.Command CreateCommand(GridCommandId commandId) {
            return commandId == GridCommandId.None ? null : new GridGestureCommand(this, commandId);
        }
        internal void RaiseSwipeButtonClick(GridHitInfo hitInfo) {
            SwipeButtonEventArgs e = new SwipeButtonEventArgs(hitInfo.RowHandle, ((SwipeButton)hitInfo.RelativeView).ButtonInfo);
            // The row closes before the event is raised, so handlers see it already closed.
            CloseSwipedRow();
            if(SwipeButtonClick != null) SwipeButtonClick(this, e);
        }
        /// <summary>
        /// The row follows the finger to the left over its swipe buttons; released past half of
        /// their width it stays open, otherwise it closes.
        /// </summary>
        internal void DragRow(int rowHandle, double distance, GestureState state) {
            if(state == GestureState.Started) {
                // A new drag first closes any open row. With no SwipeButtons defined, swipedRow
                // stays null and the drag is ignored.
                CloseSwipedRow();
                swipedRow = swipeButtons.Count > 0 ? FindRowContainer(rowHandle) : null;
                if(swipedRow == null) return;
                swipeButtonsWidth = 0;
                foreach(SwipeButtonInfo info in swipeButtons) {
                    shownSwipeButtons.Add(new SwipeButton(info));
                    swipeButtonsWidth += info.Width;
                }
                // Example: buttons 80 and 120 wide on a 150-wide row add up to 200, which is
                // capped to 150 before being passed to LayoutCalculator.CalculateWidths with the
                // buttons.
                swipeButtonsWidth = Math.Min(swipeButtonsWidth, swipedRow.Width);
                LayoutCalculator.CalculateWidths(shownSwipeButtons, swipeButtonsWidth);
                // Buttons are laid out side by side from the row's right edge, outside its bounds,
                // so they come into view as the row moves left.
                double x = swipedRow.Width;
                foreach(SwipeButton button in shownSwipeButtons) {
                    swipedRow.Children.Add(button);
                    button.Layout(new Rectangle(x, 0, button.ActualWidth, swipedRow.Height));
                    x += button.ActualWidth;
                    if(GestureService != null) GestureService.RegisterGestureHandler(button, gestureHandler);
                }
            }
            // Moved and Ended gestures do nothing unless a drag started on a row that could be
            // swiped.
            if(swipedRow == null) return;
            // Translation is clamped to the range from -swipeButtonsWidth to 0. With a width of
            // 150, a drag of -200 gives -150 and a rightward drag of 30 gives 0.
            swipedRow.TranslationX = Math.Max(-swipeButtonsWidth, Math.Min(0, distance));
            if(state == GestureState.Ended) {
                // On release with a width of 150, a distance of -90 passes the halfway point of 75
                // and snaps the row open at -150, while -60 closes it.
                if(-distance > swipeButtonsWidth / 2)
                    swipedRow.TranslationX = -swipeButtonsWidth;
                else
                    CloseSwipedRow();
            }
        }
        /// <summary>
        /// Resets the translation, then removes and unregisters each button and clears the state so
        /// the next drag starts fresh. When no row is open, it does nothing.
        /// </summary>
        void CloseSwipedRow() {
            if(swipedRow == null) return;
            swipedRow.TranslationX = 0;
            foreach(SwipeButton button in shownSwipeButtons) {
                swipedRow.Children.Remove(button);
                if(GestureService != null) GestureService.UnregisterGestureHandler(button);
            }
            shownSwipeButtons.Clear();
            swipedRow = null;
        }
        /// <summary>
        /// The other columns share what is left of the grid's width in their present proportions, so
        /// the columns fill the grid with the resized one at its new width, which leaves the others
        /// at least their minimum width.
        /// </summary>
        internal void RearrangeColumns(ScaleGestureData data, GridColumn column) {
            // Sums the widths and the minimum widths of every visible column except the one being
            // resized.
            double others = 0, othersMinWidth = 0;
            foreach(GridColumn item in visibleColumns) {
                if(item != column) {
                    others += item.Width;
                    othersMinWidth += ((ILayoutCalculatorItem)item).MinWidth;
                }
            }
            // The resized column is clamped between its own minimum and the grid width minus the
            // other columns' minimums. For example, a 400-wide grid, others' minimums of 150 and a
            // requested 300 give 250.
            column.Width = Math.Max(((ILayoutCalculatorItem)column).MinWidth, Math.Min(column.Width, Width - othersMinWidth));
            foreach(GridColumn item in visibleColumns) {
                // Each other column is scaled by (Width - column.Width) / others. For example,
                // with 150 left over and others summing to 200, a 120-wide column becomes 90.
                if(item != column) item.Width = item.Width * (Width - column.Width) / others;
            }
        }

        /// <summary>
        /// Hit tester for one swipe button. Every point maps to a SwipeButton hit on the stored row
        /// handle, with the button's bounds as cell 0.
        /// </summary>
        class SwipeButtonHitTestAccessor : IHitTestAccess {
            readonly SwipeButton button;
            readonly int rowHandle;
            public SwipeButtonHitTestAccessor(SwipeButton button, int rowHandle) {
                this.button = button;
                this.rowHandle = rowHandle;
            }
            public GridHitInfo HitTest(Point location) {
                return new GridHitInfo(button, location, rowHandle, new GridCellInfo(0, button, null, button.Bounds), null, GridElementType.SwipeButton);
            }
        }
    }
}
