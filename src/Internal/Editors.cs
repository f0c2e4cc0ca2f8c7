/*
 * Adapts Xamarin.Forms views to IBaseEdit, so the grid can treat text, number, picker, label,
 * image and template cells alike, each with one EditValue, focus, colors and a change command.
 * Most adapters create their view on first access. The input adapters style their view from the
 * theme through InitEditor and route its focus events to IsFocusedChanged. IBindableEditValue
 * binds the view directly to a property path on a row or edit context. The number and picker
 * adapters act as their own IValueConverter, so the bound value keeps its type while the view
 * works with text or an index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using DevExpress.Mobile.DataGrid.Localization;
using DevExpress.Mobile.DataGrid.Theme;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public interface IBaseEdit {
        GridColumn Column { get; set; }
        ICommand EditValueChangedCommand { get; set; }
        Color FontColor { get; set; }
        Color BackgroundColor { get; set; }
        View Editor { get; }
        bool UseFormEditorsFont { get; set; }
        object EditValue { get; set; }
        bool IsFocused { get; set; }
        event EventHandler IsFocusedChanged;
    }
    public interface IBindableEditValue {
        void CreateEditValueBinding(string bindingPath, object bindingContext);
    }
    /// <summary>
    /// Text editor: an Entry whose text is the edit value. Created on first use, so
    /// UseFormEditorsFont must be set before then.
    /// </summary>
    public class TextBaseEdit : IBaseEdit, IBindableEditValue {
        TextEdit editor;
        public GridColumn Column { get; set; }
        /// <summary>
        /// Creation goes through the virtual CreateEditor, so a subclass's changes reach the single
        /// instance that every member uses.
        /// </summary>
        public TextEdit Editor {
            get {
                if(editor == null)
                    editor = CreateEditor();
                return editor;
            }
        }
        public static void SetEditorLayoutOptions(View editor) {
            editor.HorizontalOptions = LayoutOptions.FillAndExpand;
            editor.VerticalOptions = LayoutOptions.CenterAndExpand;
        }
        /// <summary>
        /// Used by both the text and the picker adapters. It picks the form font or the grid editor
        /// font from the adapter's UseFormEditorsFont as it stands at this moment, and sets the
        /// theme background. Both Focused and Unfocused go to one callback, so listeners read
        /// IsFocused to learn which one happened.
        /// </summary>
        internal static View InitEditor(IBaseEdit edit, View editor, Action focusChanged) {
            var customizer = ThemeManager.Theme.EditorCustomizer;
            (edit.UseFormEditorsFont ? customizer.FormEditorsFont : customizer.Font).ApplyTo(editor);
            editor.BackgroundColor = customizer.EditorBackgroundColor;
            editor.Focused += (s, e) => focusChanged();
            editor.Unfocused += (s, e) => focusChanged();
            SetEditorLayoutOptions(editor);
            return editor;
        }
        protected virtual TextEdit CreateEditor() {
            return (TextEdit)InitEditor(this, new TextEdit(), () => { if(IsFocusedChanged != null) IsFocusedChanged(this, EventArgs.Empty); });
        }
        protected virtual object GetValue(string text) {
            return text;
        }
        /// <summary>
        /// The command is stored on the TextEdit itself, so setting it creates the editor.
        /// </summary>
        ICommand IBaseEdit.EditValueChangedCommand { get { return Editor.TextChangedCommand; } set { Editor.TextChangedCommand = value; } }
        Color IBaseEdit.FontColor { get { return Editor.TextColor; } set { Editor.TextColor = value; } }
        Color IBaseEdit.BackgroundColor { get { return Editor.BackgroundColor; } set { Editor.BackgroundColor = value; } }
        View IBaseEdit.Editor { get { return Editor; } }
        bool IBaseEdit.UseFormEditorsFont { get; set; }
        /// <summary>
        /// Reading parses through the virtual GetValue. Writing goes through Convert.ToString, so
        /// null shows as empty text and a number shows as its current-culture text.
        /// </summary>
        object IBaseEdit.EditValue { get { return GetValue(Editor.Text); } set { Editor.Text = Convert.ToString(value); } }
        /// <summary>
        /// Setting true asks for focus and false drops it; the change then surfaces through the
        /// focus handlers that InitEditor attached.
        /// </summary>
        bool IBaseEdit.IsFocused { get { return Editor.IsFocused; } set { if(value) Editor.Focus(); else Editor.Unfocus(); } }
        public event EventHandler IsFocusedChanged;
        /// <summary>
        /// For a plain TextBaseEdit the 'as' cast yields null, so the binding has no converter and
        /// the text is bound as it is.
        /// </summary>
        void IBindableEditValue.CreateEditValueBinding(string bindingPath, object bindingContext) {
            // Two-way, so typing writes back to the bound property (a number editor converts it).
            Editor.SetBinding(Entry.TextProperty, new Binding(bindingPath, BindingMode.TwoWay, this as IValueConverter));
            Editor.BindingContext = bindingContext;
        }
    }
    /// <summary>
    /// Number editor: numeric keyboard; the text becomes a value of the column's type, or else of the
    /// bound value's type (an unbound column), where one is known. Text that doesn't parse leaves the
    /// bound value as it was; with no type known the value is the text itself.
    /// </summary>
    public class NumberBaseEdit : TextBaseEdit, IValueConverter {
        /// <summary>
        /// The last value the binding pushed in; GetValue returns it when the text doesn't parse.
        /// </summary>
        object boundValue;
        /// <summary>
        /// The runtime type of the last non-null bound value; a null keeps the earlier type.
        /// </summary>
        Type boundType;
        protected override TextEdit CreateEditor() {
            TextEdit result = base.CreateEditor();
            result.Keyboard = Keyboard.Numeric;
            return result;
        }
        protected override object GetValue(string text) {
            // The column's declared property type wins; boundType is the fallback when the column
            // has no accessor.
            Type type = Column != null && Column.PropertyAccessor != null ? Column.PropertyAccessor.PropertyType : boundType;
            // Empty text means null, even when the column type is not nullable.
            if(string.IsNullOrEmpty(text))
                return null;
            try {
                // Nullable types are unwrapped so that ChangeType can target them. For example,
                // with int? the text "42" becomes the int 42, parsed in the current culture.
                return type == null ? text : Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type);
            }
            catch {
                // Any conversion failure, such as "4x" for an int, yields the last bound value, so
                // writing back leaves the source as it was.
                return boundValue;
            }
        }
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // This is stored before GetValue runs below, so for unparsable text GetValue returns
            // this same value, the Equals test holds and the text is kept.
            boundValue = value;
            if(value != null)
                boundType = value.GetType();
            // Text that already stands for the value stays as typed ("1." for 1, or text that doesn't parse).
            return Equals(GetValue(Editor.Text), value) ? Editor.Text : Convert.ToString(value);
        }
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Typed text goes back as the parsed value; the cast expects the binding to hand over
            // the Entry's string.
            return GetValue((string)value);
        }
    }
    /// <summary>
    /// Picker over the PickerColumn's items, showing DisplayMember; the edit value is the picked
    /// item's ValueMember. With ShowAllItem (the filter row) "(All)" comes first and means null,
    /// and a pick applies the column's filter unless EditValueChangedCommand is set.
    /// </summary>
    public class PickerBaseEdit : IBaseEdit, IBindableEditValue, IValueConverter {
        /// <summary>
        /// These values run parallel to the picker's text list: picker index i selects values[i].
        /// </summary>
        readonly List<object> values = new List<object>();
        Picker editor;
        GridColumn column;
        bool showAllItem;
        ICommand editValueChangedCommand;
        /// <summary>
        /// Setting Column or ShowAllItem rebuilds both lists and creates the picker if needed. The
        /// font is chosen at that moment, so UseFormEditorsFont must be set before either of them.
        /// </summary>
        public GridColumn Column { get { return column; } set { column = value; UpdateItems(); } }
        public bool ShowAllItem { get { return showAllItem; } set { showAllItem = value; UpdateItems(); } }
        Picker Editor {
            get {
                if(editor == null) {
                    editor = (Picker)TextBaseEdit.InitEditor(this, new Picker(), () => { if(IsFocusedChanged != null) IsFocusedChanged(this, EventArgs.Empty); });
                    editor.SelectedIndexChanged += OnSelectedIndexChanged;
                }
                return editor;
            }
        }
        /// <summary>
        /// Reads the named public property of the item's runtime type by reflection. A null item or
        /// an empty member name gives the item itself, so a list of plain values works without
        /// members.
        /// </summary>
        internal static object GetMember(object item, string member) {
            return item == null || string.IsNullOrEmpty(member) ? item : item.GetType().GetProperty(member).GetValue(item);
        }
        void UpdateItems() {
            var texts = new List<string>();
            values.Clear();
            // The "(All)" entry sits at index 0 with the value null, so picking it reads the same
            // as having no selection.
            if(ShowAllItem) {
                values.Add(null);
                texts.Add(GridLocalizer.GetString(GridStringId.FilterPanel_AllItem));
            }
            var pickerColumn = Column as PickerColumn;
            if(pickerColumn != null && pickerColumn.ItemsSource != null) {
                foreach(object item in pickerColumn.ItemsSource) {
                    values.Add(GetMember(item, pickerColumn.ValueMember));
                    texts.Add(Convert.ToString(GetMember(item, pickerColumn.DisplayMember)));
                }
            }
            Editor.ItemsSource = texts;
        }
        void OnSelectedIndexChanged(object sender, EventArgs e) {
            // An assigned EditValueChangedCommand takes precedence. In the filter row without one,
            // a new ApplyAutoFilterCommand for the column receives the picked value.
            ICommand command = editValueChangedCommand ?? (ShowAllItem ? new ApplyAutoFilterCommand(Column) : null);
            if(command != null && command.CanExecute(true))
                command.Execute(((IBaseEdit)this).EditValue);
        }
        ICommand IBaseEdit.EditValueChangedCommand { get { return editValueChangedCommand; } set { editValueChangedCommand = value; } }
        Color IBaseEdit.FontColor { get { return Editor.TextColor; } set { Editor.TextColor = value; } }
        Color IBaseEdit.BackgroundColor { get { return Editor.BackgroundColor; } set { Editor.BackgroundColor = value; } }
        View IBaseEdit.Editor { get { return Editor; } }
        bool IBaseEdit.UseFormEditorsFont { get; set; }
        object IBaseEdit.EditValue {
            // No selection (-1) reads as null.
            get { return Editor.SelectedIndex >= 0 ? values[Editor.SelectedIndex] : null; }
            // IndexOf uses Equals, so the value must equal some item's ValueMember. An unknown
            // value gives -1 and clears the selection; duplicate values select the first match.
            set { Editor.SelectedIndex = values.IndexOf(value); }
        }
        bool IBaseEdit.IsFocused { get { return Editor.IsFocused; } set { if(value) Editor.Focus(); else Editor.Unfocus(); } }
        public event EventHandler IsFocusedChanged;
        void IBindableEditValue.CreateEditValueBinding(string bindingPath, object bindingContext) {
            // The picked index is bound; this converter turns a value into its index and back.
            Editor.SetBinding(Picker.SelectedIndexProperty, new Binding(bindingPath, BindingMode.TwoWay, this));
            Editor.BindingContext = bindingContext;
        }
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // This is the same lookup as the EditValue setter, so a value not in the list maps to
            // -1.
            return values.IndexOf(value);
        }
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // Turns the index back into a value, with -1 giving null; the cast expects the picker
            // to hand back an int.
            return (int)value >= 0 ? values[(int)value] : null;
        }
    }
    /// <summary>
    /// Display cell: a label showing the value as text, in the cell font.
    /// </summary>
    public class LabelBaseEdit : IBaseEdit {
        LabelControl label;
        object editValue;
        public GridColumn Column { get; set; }
        /// <summary>
        /// Reading or writing LineBreakMode creates the label.
        /// </summary>
        public LineBreakMode LineBreakMode { get { return Label.LineBreakMode; } set { Label.LineBreakMode = value; } }
        /// <summary>
        /// The label is built on first use, and its font and alignment are fixed then. So
        /// UseFormEditorsFont and Column must be set before the first access; without a Column the
        /// alignment stays at its default.
        /// </summary>
        LabelControl Label {
            get {
                if(label == null) {
                    label = new LabelControl() { VerticalOptions = LayoutOptions.Center };
                    var theme = ThemeManager.Theme;
                    (((IBaseEdit)this).UseFormEditorsFont ? theme.EditorCustomizer.FormEditorsFont : theme.CellCustomizer.Font).ApplyToLabel(label);
                    if(Column != null)
                        label.HorizontalOptions = Column.GetControlContentAlignment(false);
                }
                return label;
            }
        }
        protected virtual string GetDisplayText(object value) {
            return Convert.ToString(value);
        }
        ICommand IBaseEdit.EditValueChangedCommand { get; set; }
        Color IBaseEdit.FontColor { get { return Label.TextColor; } set { Label.TextColor = value; } }
        Color IBaseEdit.BackgroundColor { get { return Label.BackgroundColor; } set { Label.BackgroundColor = value; } }
        View IBaseEdit.Editor { get { return Label; } }
        bool IBaseEdit.UseFormEditorsFont { get; set; }
        /// <summary>
        /// The raw value is kept apart from its text, so reading EditValue returns the value, not
        /// what is shown.
        /// </summary>
        object IBaseEdit.EditValue { get { return editValue; } set { editValue = value; Label.LabelText = GetDisplayText(value); } }
        /// <summary>
        /// A label never reports focus, and setting focus does nothing.
        /// </summary>
        bool IBaseEdit.IsFocused { get { return false; } set { } }
        public event EventHandler IsFocusedChanged;
    }
    /// <summary>
    /// Display cell of a picker column: the DisplayMember of the item whose ValueMember is the value.
    /// </summary>
    public class LookupLabelBaseEdit : LabelBaseEdit {
        protected override string GetDisplayText(object value) {
            var column = Column as PickerColumn;
            // When the column isn't a PickerColumn, or its lookup gives null, the raw value itself
            // is shown.
            object text = column != null ? column.GetDisplayMember(value) : null;
            return base.GetDisplayText(text ?? value);
        }
    }
    /// <summary>
    /// An image; the value is an ImageSource or a file name or URI.
    /// </summary>
    public class ImageBaseEdit : IBaseEdit, IBindableEditValue {
        /// <summary>
        /// Unlike the other adapters, this one creates its view together with the adapter.
        /// </summary>
        readonly Image image = new Image();
        public GridColumn Column { get; set; }
        public Aspect Aspect { get { return image.Aspect; } set { image.Aspect = value; } }
        ICommand IBaseEdit.EditValueChangedCommand { get; set; }
        Color IBaseEdit.FontColor { get; set; }
        Color IBaseEdit.BackgroundColor { get { return image.BackgroundColor; } set { image.BackgroundColor = value; } }
        View IBaseEdit.Editor { get { return image; } }
        bool IBaseEdit.UseFormEditorsFont { get; set; }
        /// <summary>
        /// A string goes through ImageSource's implicit conversion. Any other value that isn't an
        /// ImageSource, null included, clears the image. Reading returns the ImageSource, not the
        /// original string.
        /// </summary>
        object IBaseEdit.EditValue { get { return image.Source; } set { image.Source = value is string ? (ImageSource)(string)value : value as ImageSource; } }
        bool IBaseEdit.IsFocused { get { return false; } set { } }
        public event EventHandler IsFocusedChanged;
        void IBindableEditValue.CreateEditValueBinding(string bindingPath, object bindingContext) {
            // There is no converter, so the bound value is set on Source as it is.
            image.SetBinding(Image.SourceProperty, new Binding(bindingPath));
            image.BindingContext = bindingContext;
        }
    }
    /// <summary>
    /// Content made from the column's template, with the cell's value as its binding context; in the
    /// edit row an edit template's binding context is the EditValuesContainer, so that its views
    /// can bind two-way to Values[FieldName].
    /// </summary>
    public class TemplateBaseEdit : IBaseEdit, IBindableEditValue {
        TemplateColumn column;
        View editor;
        /// <summary>
        /// Each set calls OnColumnChanged with the previous column. There a subclass can call
        /// ResetEditor, so that the next access builds the view from the new column.
        /// </summary>
        public TemplateColumn Column {
            get { return column; }
            set {
                GridColumn oldColumn = column;
                column = value;
                OnColumnChanged(oldColumn);
            }
        }
        View Editor {
            get {
                if(editor == null)
                    editor = CreateEditor();
                return editor;
            }
        }
        protected virtual View CreateEditor() {
            // Column must be set before the first Editor access. The view comes only from
            // DisplayTemplate, and a template whose root isn't a View gives null.
            return Column.DisplayTemplate.CreateContent() as View;
        }
        protected virtual void OnColumnChanged(GridColumn oldColumn) { }
        protected void ResetEditor() {
            editor = null;
        }
        /// <summary>
        /// Only a TemplateColumn fits here; any other column makes the cast throw
        /// InvalidCastException.
        /// </summary>
        GridColumn IBaseEdit.Column { get { return Column; } set { Column = (TemplateColumn)value; } }
        ICommand IBaseEdit.EditValueChangedCommand { get; set; }
        Color IBaseEdit.FontColor { get; set; }
        Color IBaseEdit.BackgroundColor { get { return Editor.BackgroundColor; } set { Editor.BackgroundColor = value; } }
        View IBaseEdit.Editor { get { return Editor; } }
        bool IBaseEdit.UseFormEditorsFont { get; set; }
        /// <summary>
        /// The cell's value is the view's BindingContext, so the template's own bindings resolve
        /// against it.
        /// </summary>
        object IBaseEdit.EditValue { get { return Editor.BindingContext; } set { Editor.BindingContext = value; } }
        bool IBaseEdit.IsFocused { get { return Editor.IsFocused; } set { if(value) Editor.Focus(); else Editor.Unfocus(); } }
        public event EventHandler IsFocusedChanged;
        void IBindableEditValue.CreateEditValueBinding(string bindingPath, object bindingContext) {
            // With an edit template the view gets the whole context. Without one, the view's
            // BindingContext is bound to the path on that context, so it follows the property's
            // value as that value changes.
            if(Column.EditTemplate != null)
                Editor.BindingContext = bindingContext;
            else
                Editor.SetBinding(BindableObject.BindingContextProperty, new Binding(bindingPath, source: bindingContext));
        }
    }
}
