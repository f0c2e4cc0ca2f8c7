/*
 * Adapts a lazily created DateEditorWrapper to IBaseEdit, passing the date, background color,
 * value-changed command and focus through to the wrapper. It relays the wrapper's focus events as
 * IsFocusedChanged. The editor is styled from ThemeManager on first access, so the theme and
 * UseFormEditorsFont must be settled before then.
 */
using DevExpress.Mobile.DataGrid.Theme;
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class DXDateBaseEdit : IBaseEdit {
        DateEditorWrapper editor;
        public DateEditorWrapper Editor {
            get {
                if(editor == null) {
                    editor = CreateEditor();
                }
                return editor;
            }
        }

        ICommand IBaseEdit.EditValueChangedCommand { get { return Editor.DateChangedCommand; } set { Editor.DateChangedCommand = value; } }
        public GridColumn Column { get; set; }
        Color IBaseEdit.FontColor { get { return Color.Default; } set { } }
        Color IBaseEdit.BackgroundColor { get { return Editor.BackgroundColor; } set { Editor.BackgroundColor = value; } }
        View IBaseEdit.Editor { get { return Editor; } }
        bool IBaseEdit.UseFormEditorsFont { get; set; }
        object IBaseEdit.EditValue {
            get {
                return Editor.Date;
            }
            set {
                if(value == null) {
                    Editor.Date = null;
                    return;
                }
                 // Non-null values go through Convert.ToDateTime, so a string must parse as a date
                 // and an unconvertible type throws; null leaves the wrapper with no date.
                 Editor.Date = Convert.ToDateTime(value);
            }
        }

        bool IBaseEdit.IsFocused {
            get { return Editor.IsFocused; }
            set {
                if(value)
                    Editor.Focus();
                else
                    Editor.Unfocus();
            }
        }
        public DXDateBaseEdit() {
            ((IBaseEdit)this).UseFormEditorsFont = false;
        }
        DateEditorWrapper CreateEditor() {
            var result = new DateEditorWrapper();
            result.Focused += (sender, e) => { RaiseIsFocusedChanged(); };
            result.Unfocused += (sender, e) => { RaiseIsFocusedChanged(); };
            result.BackgroundColor = ThemeManager.Theme.CellCustomizer.BackgroundColor;
            // UseFormEditorsFont is read only here, and the constructor sets it to false; setting
            // it to true later does not change an editor that already exists.
            if(((IBaseEdit)this).UseFormEditorsFont)
                result.ApplyFontAttributes(ThemeManager.Theme.EditorCustomizer.FormEditorsFont);
            else
                result.ApplyFontAttributes(ThemeManager.Theme.CellCustomizer.Font);
            // Layout options come from the same TextBaseEdit helper that DateBaseEdit uses.
            TextBaseEdit.SetEditorLayoutOptions(result);
            return result;
        }
        public event EventHandler IsFocusedChanged;
        protected void RaiseIsFocusedChanged() {
            if(IsFocusedChanged != null)
                IsFocusedChanged(this, EventArgs.Empty);
        }
    }
}
