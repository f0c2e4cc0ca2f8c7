/*
 * Swipe action button built from a SwipeButtonInfo: a single-line, centred label with the info's
 * caption and colours, in the current theme's cell font. For layout calculation it reports a
 * minimum width of 0 and the info's width as its required width. Its actual width starts at 0 and
 * is the same value the public ActualWidth property reads and writes.
 */
using Xamarin.Forms;
using DevExpress.Mobile.DataGrid.Theme;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class SwipeButton : ContentView, ILayoutCalculatorItem { 
        double actualWidth;
        double requiredWidth;
        public double ActualWidth
        {
            get => actualWidth; 
            set => actualWidth = value; 
        }
        public SwipeButtonInfo ButtonInfo { get; set; }
        public SwipeButton(SwipeButtonInfo buttonInfo) {
            ButtonInfo = buttonInfo;
            this.actualWidth = 0;
            requiredWidth = buttonInfo.Width;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            
            Label label = new Label();
            ThemeManager.Theme.CellCustomizer.Font.ApplyToLabel(label);
            label.Text = buttonInfo.Caption;
            label.LineBreakMode = LineBreakMode.NoWrap;
            label.TextColor = buttonInfo.TextColor;
            label.VerticalOptions = LayoutOptions.CenterAndExpand;
            label.HorizontalOptions = LayoutOptions.CenterAndExpand;

            Content = label;
            BackgroundColor = buttonInfo.BackgroundColor;
        }

        double ILayoutCalculatorItem.MinWidth => 0;
        double ILayoutCalculatorItem.ActualWidth { get => actualWidth; set => actualWidth = value; }
        /// <summary>
        /// Setting Width through the interface changes only the required width kept here, not
        /// buttonInfo.Width.
        /// </summary>
        double ILayoutCalculatorItem.Width { get => requiredWidth; set => requiredWidth = value; }
    }
}
