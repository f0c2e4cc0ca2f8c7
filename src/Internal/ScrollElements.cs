/*
 * Gives each view placed by ScrollContentLayout a common shape: its view, the size it needs, its
 * alignment and a vertical position the layout may set. Rows take their size from the rows layout,
 * and the edit row borrows the content size of the rows layout it is given. The load-more element
 * reports its LoadMoreView's content size and tracks whether a load is running.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public abstract class ScrollElement {
        readonly LayoutAlignment alignment;
        /// <summary>
        /// Offset from the top of the content. The scroll layout's calculator sets it for the
        /// load-more row.
        /// </summary>
        public double LocationY { get; set; }
        public abstract View View { get; }
        public abstract Size Bounds { get; }
        public virtual LayoutAlignment Alignment { get { return alignment; } }
        public ScrollElement(LayoutAlignment alignment) {
            this.alignment = alignment;
        }
    }

    public class RowsScrollElement : ScrollElement {
        readonly RowsLayout rowsLayout;
        public override View View { get { return rowsLayout; } }
        public override Size Bounds { get { return rowsLayout.ContentSize; } }
        public RowsScrollElement(RowsLayout rowsLayout, LayoutAlignment alignment)
            : base(alignment) {
            this.rowsLayout = rowsLayout;
        }
    }
    public class EditRowScrollElement : ScrollElement {
        readonly EditRowLayout editRow;
        readonly IRowsLayout parentView;
        public override View View { get { return editRow; } }
        /// <summary>
        /// Uses the rows layout's size, so the edit row covers the same area as the rows.
        /// </summary>
        public override Size Bounds { get { return parentView.ContentSize; } }
        public EditRowScrollElement(EditRowLayout editRow, LayoutAlignment alignment, IRowsLayout parentView)
            : base(alignment) {
            this.editRow = editRow;
            this.parentView = parentView;
        }
    }

    public class LoadMoreScrollElement : ScrollElement {
        readonly LoadMoreView loadMoreView;
        public event EventHandler LoadMoreStart;

        public bool ShowLoadMore { get; set; }
        public override View View { get { return loadMoreView; } }
        public override Size Bounds { get { return loadMoreView.ContentSize; } }
        public ICommand LoadMoreCommand { get; set; }
        /// <summary>
        /// Set true by StartLoadMore and false by StopLoadMore. The scroll layout does not start
        /// another load while it is true.
        /// </summary>
        public bool LoadMoreInProcess { get; private set; }
        public LoadMoreScrollElement(LoadMoreView loadMoreView, LayoutAlignment alignment)
            : base(alignment) {
            this.loadMoreView = loadMoreView;
            LoadMoreInProcess = false;

        }
        public void SetHeight(double newValue) {
            loadMoreView.SetHeight(newValue);
        }
        public void UpdateTheme() {
            loadMoreView.UpdateTheme();
        }
        public void StartLoadMore() {
            // The flag is raised before the event and command run, so scrolling during them cannot
            // start a second load. The command receives a null parameter.
            LoadMoreInProcess = true;
            if(LoadMoreStart != null) LoadMoreStart(this, EventArgs.Empty);
            if(LoadMoreCommand != null) LoadMoreCommand.Execute(null);
        }

        /// <summary>
        /// Only clears the flag; the row stays shown.
        /// </summary>
        public void StopLoadMore() {
            LoadMoreInProcess = false;
        }
    }
}
