/*
 * Adapts a lazily created DateEdit to IBaseEdit and binds it two-way to a data path, keeping the
 * editor's date format in step with the column's DisplayFormat. UpdateFormat runs in three cases:
 * when the editor is first built, when Column is assigned, and when the column raises a
 * DisplayFormat change. It does nothing until both the editor and a column exist, so either order
 * of setup ends with the format applied. When Column changes, the PropertyChanged subscription
 * moves to the new column, so the old column no longer drives this editor.
 */
using DevExpress.Mobile.DataGrid.CommandElements;
using DevExpress.Mobile.DataGrid.Theme;
using System;
using System.ComponentModel;
using System.Windows.Input;

using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class DateBaseEdit : IBaseEdit, IBindableEditValue {
        DateEdit editor;
        GridColumn column;
        public DateEdit Editor {
            get {
                if(editor == null) {
                    editor = CreateEditor();
                    // Column may have been set before the editor existed, in which case
                    // UpdateFormat returned early; this call applies the format now.
                    UpdateFormat();
                }
                return editor;
            }
        }

        public GridColumn Column {
            get { return column; }
            set {
                // Reassigning the same column returns here instead of subscribing a second
                // handler.
                if(column == value)
                    return;
                if(column != null)
                    column.PropertyChanged -= OnColumnPropertyChanged;
                column = value;
                if(column != null) {
                    column.PropertyChanged += OnColumnPropertyChanged;
                    UpdateFormat();
                }
            }
        }

        void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName == GridColumn.DisplayFormatProperty.PropertyName)
                UpdateFormat();
        }

        void UpdateFormat() {
            if(editor == null || column == null)
                return;
            editor.Format = GetFormatForEditor(column.DisplayFormat);
        }

        /// <summary>
        /// Extracts the specifier from a composite string. For "{0:dd.MM.yyyy}", ':' is at 2 and
        /// '}' is at 13, so the length is 13 - 3 = 10 and the result is "dd.MM.yyyy". A string
        /// lacking ':' or '}' is used as is, and null or empty becomes the short-date pattern "d".
        /// </summary>
        string GetFormatForEditor(string displayFormat) {
            const string defaultDateFormat = "d";

            if(string.IsNullOrEmpty(displayFormat))
                return defaultDateFormat;
            try {
                int startIndex = displayFormat.IndexOf(':');
                if(startIndex == -1)
                    return displayFormat;
                int endIndex = displayFormat.IndexOf('}');
                if(endIndex == -1)
                    return displayFormat;
                int length = endIndex - (startIndex + 1);
                return displayFormat.Substring(startIndex + 1, length);
            }
            catch {
                return defaultDateFormat;
            }            
        }

        ICommand IBaseEdit.EditValueChangedCommand { get { return Editor.DateChangedCommand; } set { Editor.DateChangedCommand = value; } }
        Color IBaseEdit.FontColor { get { return Color.Default; } set { } }
        Color IBaseEdit.BackgroundColor { get { return Editor.BackgroundColor; } set { Editor.BackgroundColor = value; } }
        View IBaseEdit.Editor { get { return Editor; } }
        bool IBaseEdit.UseFormEditorsFont { get; set; }
        /// <summary>
        /// Convert.ToDateTime returns DateTime.MinValue for null, and strings must parse as dates.
        /// </summary>
        object IBaseEdit.EditValue { get { return Editor.Date; } set { Editor.Date = Convert.ToDateTime(value); } }
        bool IBaseEdit.IsFocused {
            get { return Editor.IsFocused; }
            set {
                if(value)
                    Editor.Focus();
                else
                    Editor.Unfocus();
            }
        }
        public event EventHandler IsFocusedChanged;
        public DateBaseEdit() {
            ((IBaseEdit)this).UseFormEditorsFont = false;
        }
        protected void RaiseIsFocusedChanged() {
            if(IsFocusedChanged != null)
                IsFocusedChanged(this, EventArgs.Empty);
        }
        DateEdit CreateEditor() {
            var editor = new DateEdit();
            // The editor copies UseFormEditorsFont once, when created; its background, font color
            // and font come from the theme's EditorCustomizer.
            editor.UseFormEditorsFont = ((IBaseEdit)this).UseFormEditorsFont;
            editor.Focused += (sender, e) => { RaiseIsFocusedChanged(); };
            editor.Unfocused += (sender, e) => { RaiseIsFocusedChanged(); };
            var customizer = ThemeManager.Theme.EditorCustomizer;
            editor.BackgroundColor = customizer.EditorBackgroundColor;
            editor.FontColor = customizer.Font.Color;
            if(((IBaseEdit)this).UseFormEditorsFont)
                editor.Font = customizer.FormEditorsFont.FontObject;
            else
                editor.Font = customizer.Font.FontObject;
            TextBaseEdit.SetEditorLayoutOptions(editor);
            return editor;
        }
        void IBindableEditValue.CreateEditValueBinding(string bindingPath, object bindingContext) {
            // The binding targets DatePicker.DateProperty two-way, so picking a date writes back
            // to bindingPath on bindingContext.
            Editor.SetBinding(DatePicker.DateProperty, new Binding(bindingPath, BindingMode.TwoWay));
            Editor.BindingContext = bindingContext;
        }
    }
}
