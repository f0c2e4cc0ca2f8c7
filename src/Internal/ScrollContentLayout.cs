/*
 * Stacks the rows layout, the edit-row layout and an optional load-more row in a scrolled area,
 * and forwards the offset and viewport size to the row virtualizer. LayoutCalculator sizes the
 * content: the tallest Fill element sets the height. A shown load-more row is placed below that
 * content or below the viewport, whichever is lower. Each offset change checks whether that row
 * has come into view. If so, it starts loading and queues a step that scrolls the row back out of
 * sight and ends the loading state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DevExpress.Mobile.DataGrid.Native;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
	public class ScrollContentLayout : Layout<View>, IScrollViewDelegate {
		IScrollViewDelegate rowVirtualizer;
		/// <summary>
		/// Created in the constructor, but added to elements and Children only when
		/// LoadMoreSettingsChanged turns it on.
		/// </summary>
		LoadMoreScrollElement loadMore;
		readonly List<ScrollElement> elements = new List<ScrollElement>();

		Size viewSize;
		IScrollAccess scroll;
		Point offset;
		/// <summary>
		/// Pending scroll from HideLoadMore. While it runs, LookAtLoadMore does nothing, so the
		/// scroll back cannot start another load.
		/// </summary>
		Task hideLoadMoreTask;
		LayoutCalculator calculator;
		public LoadMoreScrollElement LoadMore { get { return loadMore; } }

		public ScrollContentLayout(IScrollAccess scroll, RowsLayout rowsLayout, EditRowLayout editRowLayout, IScrollViewDelegate rowVirtualizer, double rowHeight) {
			this.scroll = scroll;
			this.rowVirtualizer = rowVirtualizer;
			// The calculator shares this list, so adding or removing the load-more element takes
			// effect in the next calculation.
			this.calculator = new LayoutCalculator(elements);
			// On WinPhone, a change in the rows' content size forces a new layout pass.
			if(PlatformHelper.Platform == PlatformHelper.Platforms.WinPhone)
				rowsLayout.ContentSizeUpdated += RowsLayout_ContentSizeUpdated;
			LoadMoreView loadMoreView = new LoadMoreView(rowHeight);
			loadMore = new LoadMoreScrollElement(loadMoreView, LayoutAlignment.End);
			// Elements are added in the same order as Children, because LayoutChildren pairs them
			// by index.
			elements.Add(new RowsScrollElement(rowsLayout, LayoutAlignment.Fill));
			elements.Add(new EditRowScrollElement(editRowLayout, LayoutAlignment.Fill, rowsLayout));
			foreach(var item in elements)
				this.Children.Add(item.View);
		}

		event EventHandler<ScrolledToEventArgs> IScrollViewDelegate.ScrolledTo {
			add { rowVirtualizer.ScrolledTo += value; }
			remove { rowVirtualizer.ScrolledTo -= value; }
		}

		void IScrollViewDelegate.SetOffset(Point offset) {
			// A repeated identical offset is ignored, so the virtualizer and the load-more check
			// run only on real movement.
			if(this.offset != offset) {
				this.offset = offset;
				rowVirtualizer.SetOffset(offset);
				LookAtLoadMore(offset);
			}
		}
		void IScrollViewDelegate.SetSize(Size size) {
			rowVirtualizer.SetSize(size);
			viewSize = size;
			// Recomputes locations so the load-more row follows a new viewport height.
			calculator.CalculateBoundsAndSetLocations(viewSize);
		}

		void LookAtLoadMore(Point offset) {
			// Returns while a hide scroll is still running, or while a load is in process.
			if(hideLoadMoreTask != null && !hideLoadMoreTask.IsCompleted || loadMore.LoadMoreInProcess) return;
			if(loadMore.ShowLoadMore) {
				// For example, with LocationY 800, a row height of 40 and a viewport of 600,
				// loading starts once offset.Y reaches 238. The 2-unit allowance fires the load
				// when the row is nearly fully shown.
				if(loadMore.LocationY + loadMore.Bounds.Height - 2 <= offset.Y + viewSize.Height) {
					loadMore.StartLoadMore();
					// The hide and stop steps run later through the dispatcher queue, not inside
					// this scroll callback.
					ActionDispatcher.BackgroudDispatcher.Equeue(() => {
						HideLoadMore();
						loadMore.StopLoadMore();
					});
				}
			}
		}

		void HideLoadMore() {
			// Scrolls only while part of the row is visible, so that the viewport's bottom meets
			// the row's top. For example, LocationY 800 with a viewport of 600 scrolls to 200.
			if(offset.Y + viewSize.Height > loadMore.LocationY) {
				hideLoadMoreTask = scroll.ScrollToAsync(0, loadMore.LocationY - viewSize.Height, true);
			}
		}

		void RowsLayout_ContentSizeUpdated(object sender, EventArgs e) {
			this.InvalidateLayout();
		}
		/// <summary>
		/// Each child gets full width, its element's LocationY and its element's height. The
		/// calculator sets LocationY only for the load-more row.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height) {
            calculator.CalculateBoundsAndSetLocations(viewSize);
            for(int i = 0; i < Children.Count; i++) {
                if(elements.Count > i)
					Children[i].Layout(new Rectangle(x, y + elements[i].LocationY, width, elements[i].Bounds.Height));
			}
		}
		/// <summary>
		/// The constraints are ignored; the content size comes from the elements and the last
		/// viewport size.
		/// </summary>
		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) {
            return new SizeRequest(calculator.CalculateBoundsAndSetLocations(viewSize));
		}

		/// <summary>
		/// The command is always replaced, but the element list and Children change only when
		/// visibility flips. The Contains checks keep either list free of duplicates.
		/// </summary>
		public void LoadMoreSettingsChanged(bool showLoadMore, ICommand command) {
			this.loadMore.LoadMoreCommand = command;
			if(loadMore.ShowLoadMore != showLoadMore) {
				loadMore.ShowLoadMore = showLoadMore;
				if(loadMore.ShowLoadMore) {
					if(!elements.Contains(loadMore))
						elements.Add(loadMore);
					if(!Children.Contains(loadMore.View))
						Children.Add(loadMore.View);
					loadMore.View.IsVisible = true;
					this.InvalidateLayout();
				}
				else {
					if(elements.Contains(loadMore)) {
						elements.Remove(loadMore);
						if(Children.Contains(loadMore.View))
							Children.Remove(loadMore.View);
						this.InvalidateLayout();
					}
				}
			}
		}
		class LayoutCalculator {
			Size ContentSize;
			readonly List<ScrollElement> elements;
			public LayoutCalculator(List<ScrollElement> elements) {
				this.elements = elements;
			}
			double LocateLoadMore(ScrollElement loadMore, Size viewSize, double contentHeight) {
				// For example, content 300 tall in a 600 viewport puts the row at 600, just below
				// the visible area, while content 1000 tall puts it at 1000.
				loadMore.LocationY = contentHeight > viewSize.Height ? contentHeight : viewSize.Height;
				return loadMore.LocationY + loadMore.Bounds.Height;
			}
			public Size CalculateBoundsAndSetLocations(Size viewSize) {
				double height = 0;
				double width = 0;
                LoadMoreScrollElement loadMore = null;
				foreach(var e in elements) {
					// Fill elements give the maximum height, not the sum, so the rows and edit row
					// share one height. The End-aligned load-more row is added below afterwards.
					if(e.Alignment == LayoutAlignment.Fill) {
						if(height < e.Bounds.Height)
							height = e.Bounds.Height;
					}
					// The width is the largest of all elements, including the load-more row's
					// fixed 100.
					if(width < e.Bounds.Width)
						width = e.Bounds.Width;
					if(e is LoadMoreScrollElement)
                        loadMore = (LoadMoreScrollElement)e;
				}

                if(loadMore != null) {
                    if(loadMore.ShowLoadMore) {
                        height = LocateLoadMore(loadMore, viewSize, height);
					}
				}
				ContentSize = new Size(width, height);
				return ContentSize;
			}
		}
	}
}
