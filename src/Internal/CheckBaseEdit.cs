/*
 * Adapts a lazily created CheckEdit to the grid's IBaseEdit editor contract for a SwitchColumn. It
 * converts edit values to and from the check state and forwards the control's focus events as
 * IsFocusedChanged. IsReadOnly, IsThreeState and Column are read only when the CheckEdit is first
 * built. They must therefore be set before anything touches CheckEdit, Editor, EditValue,
 * IsFocused or the binding call. Font color, background color and the value-changed command are
 * fixed stubs that ignore assignments.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class CheckBaseEdit : IBaseEdit, IBindableEditValue {
        CheckEdit checkEdit;
        public CheckEdit CheckEdit {
            get {
                if(checkEdit == null) {
                    checkEdit = new CheckEdit();
                    // Alignment is taken from the column once, at creation, so assigning Column
                    // later does not move the image; with no column the image is centered.
                    checkEdit.SetImageHorizontalLayout(Column != null ? Column.GetControlContentAlignment(false) : LayoutOptions.Center);
                    checkEdit.HorizontalOptions = LayoutOptions.FillAndExpand;
                    checkEdit.VerticalOptions = LayoutOptions.FillAndExpand;
                    checkEdit.IsReadOnly = IsReadOnly;
                    checkEdit.IsThreeState = IsThreeState;
                    // Focus gain and focus loss raise the same event, so handlers must read
                    // IsFocused to tell which one happened.
                    checkEdit.Focused += (sender, e) => { RaiseIsFocusedChanged(); };
                    checkEdit.Unfocused += (sender, e) => { RaiseIsFocusedChanged(); };
                }
                return checkEdit;
            }
        }
        public bool IsReadOnly { get; set; }
        public bool IsThreeState { get; set; }
        public SwitchColumn Column { get; set; }
        internal EventHandler AutoFilterHandler { get; set; }
        public CheckBaseEdit() {
            this.IsReadOnly = false;
            this.IsThreeState = false;
            ((IBaseEdit)this).UseFormEditorsFont = false;
        }
        /// <summary>
        /// Assigning a GridColumn that is not a SwitchColumn throws InvalidCastException from the
        /// cast, while null passes through.
        /// </summary>
        GridColumn IBaseEdit.Column { get { return Column; } set { Column = (SwitchColumn)value; } }
        ICommand IBaseEdit.EditValueChangedCommand { get { return null; } set { } }
        Color IBaseEdit.FontColor { get { return Color.Default; } set { } }
        Color IBaseEdit.BackgroundColor { get { return Color.Default; } set { } }
        View IBaseEdit.Editor { get { return CheckEdit; } }
        bool IBaseEdit.UseFormEditorsFont { get; set; }
        object IBaseEdit.EditValue {
            get {
                return CheckEdit.IsChecked;
            }
            set {
                // Null clears the check only in three-state mode.
                if(CheckEdit.IsThreeState && value == null) {
                    CheckEdit.IsChecked = null;
                    return;
                }
                // Convert.ToBoolean turns null into false, so null unchecks a two-state box;
                // strings must read "True" or "False", and other unconvertible values throw.
                CheckEdit.IsChecked = Convert.ToBoolean(value);
            }
        }

        bool IBaseEdit.IsFocused {
            get {
                return CheckEdit.IsFocused;
            }
            set {
                if(value)
                    CheckEdit.Focus();
                else
                    CheckEdit.Unfocus();
            }
        }
        public event EventHandler IsFocusedChanged;
        void IBindableEditValue.CreateEditValueBinding(string bindingPath, object bindingContext) {
            // The two-way binding to IsChecked means toggling the box writes back to the property
            // at bindingPath on bindingContext.
            CheckEdit.SetBinding(CheckEdit.IsCheckedProperty, new Binding(bindingPath, BindingMode.TwoWay));
            CheckEdit.BindingContext = bindingContext;
        }
        protected void RaiseIsFocusedChanged() {
            if(IsFocusedChanged != null)
                IsFocusedChanged(this, EventArgs.Empty);
        }
    }
}
