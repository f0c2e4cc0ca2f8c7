/*
 * Wraps Xamarin.Forms views as simple grid editors whose changes go out through an ICommand or an
 * event rather than through the view's own events. The text entry and the nullable date picker
 * call the command's CanExecute with a flag that says whether the edit is complete, then pass the
 * new value to Execute. The check mark repaints its glyph and raises CheckedChanged from its
 * bindable property's change callback, so taps, code and bindings all notify.
 */
using System;
using System.Windows.Input;
using DevExpress.Mobile.DataGrid.Theme;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    /// <summary>
    /// An Entry that runs TextChangedCommand with its text: not complete on each change, complete
    /// when the input is completed.
    /// </summary>
    public class TextEdit : Entry {
        public TextEdit() {
            // CanExecute(false) runs on every keystroke, so the command decides whether to act on
            // partial text.
            TextChanged += (s, e) => RunTextChangedCommand(false);
            // Completed passes true, so a command that accepts only finished input applies the
            // text here.
            Completed += (s, e) => RunTextChangedCommand(true);
        }
        public ICommand TextChangedCommand { get; set; }
        public bool SingleLine { get; set; }
        void RunTextChangedCommand(bool isComplete) {
            // The flag goes only to CanExecute; Execute receives the current Text.
            if(TextChangedCommand != null && TextChangedCommand.CanExecute(isComplete))
                TextChangedCommand.Execute(Text);
        }
    }
    /// <summary>
    /// A check mark that a tap toggles: false, true, then null in three-state mode.
    /// </summary>
    public class CheckEdit : ContentView {
        /// <summary>
        /// The default of false matches the initial ✗ glyph. OnIsCheckedChanged repaints the mark
        /// and raises CheckedChanged whenever the value changes.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool?), typeof(CheckEdit), false, propertyChanged: OnIsCheckedChanged);
        readonly Label mark = new Label() { Text = "✗", VerticalOptions = LayoutOptions.Center };
        public CheckEdit() {
            // The font comes from the theme once, at construction.
            ThemeManager.Theme.CellCustomizer.Font.ApplyToLabel(mark);
            Content = mark;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => Toggle();
            GestureRecognizers.Add(tap);
        }
        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public bool IsThreeState { get; set; }
        public bool IsReadOnly { get; set; }
        public event EventHandler CheckedChanged;
        public void SetImageHorizontalLayout(LayoutOptions options) {
            mark.HorizontalOptions = options;
        }
        /// <summary>
        /// In three-state mode a tap cycles false, true, null, false; otherwise true and false
        /// alternate. For example, null makes IsChecked == false evaluate to false, so null goes to
        /// false.
        /// </summary>
        void Toggle() {
            if(IsReadOnly)
                return;
            if(IsChecked == true)
                IsChecked = IsThreeState ? (bool?)null : false;
            else
                IsChecked = IsChecked == false;
        }
        static void OnIsCheckedChanged(BindableObject obj, object oldValue, object newValue) {
            CheckEdit edit = (CheckEdit)obj;
            // newValue is a boxed bool or null because the property type is bool?; null shows a
            // dash, true a check and false a cross.
            edit.mark.Text = newValue == null ? "–" : (bool)newValue ? "✓" : "✗";
            if(edit.CheckedChanged != null) edit.CheckedChanged(edit, EventArgs.Empty);
        }
    }
    /// <summary>
    /// A date picker whose Date may be null (no date). A change runs DateChangedCommand.
    /// </summary>
    public class DateEditorWrapper : ContentView {
        readonly DatePicker picker = new DatePicker();
        DateTime? date;
        public DateEditorWrapper() {
            Content = picker;
            // A picker selection goes through the nullable Date setter, so it takes the same
            // command path as a set from code.
            picker.DateSelected += (s, e) => Date = e.NewDate;
        }
        public DateTime? Date {
            get { return date; }
            set {
                // This early return stops a loop: writing picker.Date below can raise
                // DateSelected, which calls back here with the same value.
                if(date == value)
                    return;
                date = value;
                // A null keeps the picker showing its last date; only the field records that there
                // is no date.
                if(value != null)
                    picker.Date = value.Value;
                // CanExecute gets true because a date pick is a complete edit; Execute gets the
                // new value, which may be null.
                if(DateChangedCommand != null && DateChangedCommand.CanExecute(true))
                    DateChangedCommand.Execute(value);
            }
        }
        public ICommand DateChangedCommand { get; set; }
        public void ApplyFontAttributes(ThemeFontAttributes font) {
            font.ApplyTo(picker);
        }
    }
    public class LabelControl : Label {
        public string LabelText { get { return Text; } set { Text = value; } }
    }
    public class SwitchControl : Switch {
    }
    public delegate void SwitchToggledHandler(object sender, bool oldValue, bool newValue);
}
namespace DevExpress.Mobile.DataGrid.CommandElements {
    public class DateEdit : DatePicker {
        public ICommand DateChangedCommand { get; set; }
        public bool UseFormEditorsFont { get; set; }
        public Color FontColor { get { return TextColor; } set { TextColor = value; } }
        /// <summary>
        /// Font is write-only: it copies family, size and attributes onto the picker's own
        /// properties, and those properties are where they can be read back.
        /// </summary>
        public Font Font {
            set {
                FontFamily = value.FontFamily;
                FontSize = value.FontSize;
                FontAttributes = value.FontAttributes;
            }
        }
    }
}
