/*
 * Tests small controls on their own. They cover a button control's caption, image column and click
 * event, a segmented control keeping its checked button and index in step, an HTML view's bindable
 * source, and a switch cell that reports toggles. The segmented test places its control on a page
 * and watches it through a callback taken from Platform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mobile.DataGrid.Internal;
using StandInPlatform;
using Xamarin.Forms;
using Xunit;

namespace DevExpress.Mobile.DataGrid.Tests {
    public class ControlTests {
        [Fact]
        public void ButtonControlShowsCaptionAndImageAndRaisesClicked() {
            Platform.Start();
            var button = new ButtonControl() { Text = "Save", ImageSource = ImageSource.FromFile("save.png") };
            int clicks = 0;
            button.Clicked += (s, e) => clicks++;
            // The caption sits in the control's second child, a Grid whose third column holds the
            // image: 15 wide with an image set, 0 without.
            var info = (Grid)button.Children[1];
            Assert.Equal("Save", info.Children.OfType<Label>().Single().Text);
            Assert.Equal(15, info.ColumnDefinitions[2].Width.Value);
            button.ImageSource = null;
            Assert.Equal(0, info.ColumnDefinitions[2].Width.Value);
            ((IButtonController)button.Children.OfType<Button>().Single()).SendClicked();
            Assert.Equal(1, clicks);
        }
        [Fact]
        public void SegmentedButtonControlKeepsCheckedIndexAndButtonsInStep() {
            var control = new SegmentedButtonControl();
            Platform.Show(new ContentPage() { Content = control });
            SegmentedCallback callback = Platform.GetSegmentedCallback(control);
            control.Buttons.Add(new SegmentedButton() { Text = "Day" });
            control.Buttons.Add(new SegmentedButton() { Text = "Week" });
            control.Buttons.Add(new SegmentedButton() { Text = "Month" });
            // The first button added is checked at once, and each of the three adds reaches the
            // callback.
            Assert.True(control.Buttons[0].IsChecked);
            Assert.Equal(3, callback.CollectionChangedCount);
            control.Buttons[2].IsChecked = true;
            Assert.Equal(2, control.CheckedButtonIndex);
            Assert.False(control.Buttons[0].IsChecked);
            control.CheckedButtonIndex = 1;
            Assert.Equal(new[] { false, true, false }, control.Buttons.Select(b => b.IsChecked));
            control.Buttons[1].Text = "Weeks";
            // Changing a button's text is reported with that button and its index.
            Assert.Same(control.Buttons[1], callback.LastButton);
            Assert.Equal(1, callback.LastIndex);
            control.Buttons.RemoveAt(2);
            control.Buttons.RemoveAt(1);
            // Removing button 2 leaves index 1 checked. Removing button 1, the checked one, moves
            // the check back to button 0.
            Assert.Equal(0, control.CheckedButtonIndex);
            Assert.True(control.Buttons[0].IsChecked);
        }
        [Fact]
        public void HtmlViewSourceTakesABinding() {
            var view = new HTMLView();
            view.SetBinding(HTMLView.SourceProperty, "Page");
            var source = new HtmlWebViewSource() { Html = "<b>Hi</b>" };
            view.BindingContext = new { Page = (WebViewSource)source };
            Assert.Same(source, view.Source);
        }
        [Fact]
        public void SwitchCellViewReportsEachRealChangeOnce() {
            var cell = new SwitchCellView();
            var changes = new List<string>();
            cell.toggledHandler = (s, oldValue, newValue) => changes.Add(oldValue + ">" + newValue);
            var toggle = new SwitchControl();
            cell.Content = toggle;
            cell.CellData = new CellData(new CellIndex(0, "Active"), false);
            toggle.IsToggled = true;
            // Setting the value the switch already has reports nothing, so two changes are
            // recorded, not three.
            toggle.IsToggled = true;
            toggle.IsToggled = false;
            Assert.Equal(new[] { "False>True", "True>False" }, changes);
        }
    }
}
