/*
 * Builds a themed row with a spinning activity indicator beside a localized "load more" label,
 * both centered in a grid. The row's height comes from ContentSize, which is set by the
 * constructor or SetHeight. Its width is read from the allocated Bounds each time UpdateTheme
 * runs. Construction, new size allocations and height changes all call UpdateTheme, which
 * reapplies the current theme's customizer for colors, font and placement. On WinPhone no
 * indicator is created, so each use of it is guarded by a platform check or a null check.
 */
using DevExpress.Mobile.DataGrid.Localization;
using DevExpress.Mobile.DataGrid.Native;
using DevExpress.Mobile.DataGrid.Theme;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class LoadMoreView : ContentView {
        ActivityIndicator activityIndicator;
        /// <summary>
        /// Last allocated size, kept so that an allocation with the same width and height is
        /// skipped.
        /// </summary>
        Size size;
        LabelControl loadMoreText;
        ThemeBase CurrentTheme { get { return ThemeManager.Theme; } }

        /// <summary>
        /// The width is always 100. The height is the row height that the scroll layout reads
        /// through LoadMoreScrollElement.Bounds.
        /// </summary>
        public Size ContentSize { get; private set; }

        public LoadMoreView(double rowHeight) {
            // The theme's border color replaces this when UpdateTheme runs at the end of the
            // constructor.
            BackgroundColor = Color.Blue;
            ContentSize = new Size(100, rowHeight);
            Init();
            UpdateTheme();
        }

        void Init() {
            if(PlatformHelper.Platform != PlatformHelper.Platforms.WinPhone)
                activityIndicator = new ActivityIndicator();
            loadMoreText = new LabelControl() {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                LabelText = GetText()
            };
            // The star, auto, star rows center the middle row vertically.
            var grid = new Grid() { VerticalOptions = LayoutOptions.CenterAndExpand };
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            // The star, auto, auto, star columns center the pair formed by the indicator in column
            // 1 and the label in column 2.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            if(PlatformHelper.Platform != PlatformHelper.Platforms.WinPhone)
                grid.Children.Add(activityIndicator, 1, 1);
            grid.Children.Add(loadMoreText, 2, 1);
            StartIndicator();
            // The outer view later gets the theme's border color and this inner content gets the
            // theme's background color.
            Content = new SimplyCellView() {
                Content = grid
            };
        }
        string GetText() {
            string text = GridLocalizer.GetString(GridStringId.LoadMore_Row_Label);
            // For example, "Load More" becomes "Load More...", while text that already ends with
            // "..." is kept as it is.
            if(!text.EndsWith("...")) text += "...";
            return text;
        }
        void StartIndicator() {
            if(activityIndicator != null) {
                activityIndicator.IsRunning = true;
            }
        }
        void CustomizeAndLocateItem(View item, Rectangle itemRect) {
            ILoadMoreViewCustomizer customizer = CurrentTheme.LoadMoreViewCustomizer;
            if(PlatformHelper.Platform != PlatformHelper.Platforms.WinPhone)
                activityIndicator.Color = customizer.ActivityViewColor;
            item.BackgroundColor = customizer.BorderColor;
            // The cast holds because UpdateTheme, the only caller, passes this view.
            LoadMoreView loadMoreItem = (LoadMoreView)item;
            loadMoreItem.Content.BackgroundColor = customizer.BackgroundColor;
            customizer.Font.ApplyToLabel(loadMoreText);
            customizer.LocateViewInRow(loadMoreItem.Content, itemRect);
            InvalidateLayout();
        }
        protected override void OnSizeAllocated(double width, double height) {
            // Re-theming runs only when the size really changes. Because the field starts at 0x0,
            // an allocation of 0x0 is skipped as well.
            if(size.Width == width && size.Height == height) return;
            size = new Size(width, height);
            base.OnSizeAllocated(width, height);
            UpdateTheme();
        }
        public void SetHeight(double value) {
            ContentSize = new Size(100, value);
            UpdateTheme();
        }
        public void UpdateTheme() {
            // Places the content in a rectangle as wide as the current bounds and as tall as
            // ContentSize.
            CustomizeAndLocateItem(this, new Rectangle(0, 0, Bounds.Width, ContentSize.Height));
        }
    }
}
