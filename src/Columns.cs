/*
 * Defines the grid's column kinds as bindable objects that hold each column's field name, caption,
 * format, sort, group, filter and width settings. Each concrete kind sends itself to the
 * IGridColumnVisitor overload for its own type. Some kinds also change the content alignment, the
 * default sort mode or the formatted value. GridColumnCollection hooks each column's
 * PropertyChanged when the column enters the collection and unhooks it when the column leaves,
 * then relays the changes as ColumnPropertyChanged. SetInternalSortSettings raises a flag on the
 * column that makes this relay drop its own sort changes. PickerColumn turns a stored value into
 * display text by scanning its ItemsSource.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using DevExpress.Data;
using DevExpress.Mobile.Core;
using DevExpress.Mobile.DataGrid.Internal;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid {
    public enum GridSortMode { SingleColumn, MultipleColumns }
    /// <summary>
    /// Has one overload per concrete column kind. Each Visit override below passes this with its
    /// own static type, so a visitor picks its behaviour per kind without type tests. A new column
    /// kind needs a new overload here and an implementation in every visitor.
    /// </summary>
    public interface IGridColumnVisitor {
        void Visit(TextColumn column);
        void Visit(NumberColumn column);
        void Visit(DateColumn column);
        void Visit(SwitchColumn column);
        void Visit(PickerColumn column);
        void Visit(ImageColumn column);
        void Visit(TemplateColumn column);
    }
    /// <summary>
    /// Settings are bindable properties, so they can be bound and raise PropertyChanged. Defaults:
    /// SortIndex -1 with SortOrder None, Width 100, IsVisible true, auto filter allowed and applied
    /// immediately, filter mode Value.
    /// </summary>
    public abstract class GridColumn : BindableObject, IFieldValueVisitor, ILayoutCalculatorItem {
        public static readonly BindableProperty FieldNameProperty = BindingUtils.CreateProperty<GridColumn, string>(o => o.FieldName, null);
        public static readonly BindableProperty CaptionProperty = BindingUtils.CreateProperty<GridColumn, string>(o => o.Caption, null);
        public static readonly BindableProperty DisplayFormatProperty = BindingUtils.CreateProperty<GridColumn, string>(o => o.DisplayFormat, null);
        public static readonly BindableProperty HeaderTemplateProperty = BindingUtils.CreateProperty<GridColumn, DataTemplate>(o => o.HeaderTemplate, null);
        public static readonly BindableProperty SortOrderProperty = BindingUtils.CreateProperty<GridColumn, ColumnSortOrder>(o => o.SortOrder, ColumnSortOrder.None);
        public static readonly BindableProperty SortIndexProperty = BindingUtils.CreateProperty<GridColumn, int>(o => o.SortIndex, -1);
        public static readonly BindableProperty SortModeProperty = BindingUtils.CreateProperty<GridColumn, ColumnSortMode>(o => o.SortMode, ColumnSortMode.Default);
        public static readonly BindableProperty IsGroupedProperty = BindingUtils.CreateProperty<GridColumn, bool>(o => o.IsGrouped, false);
        public static readonly BindableProperty IsVisibleProperty = BindingUtils.CreateProperty<GridColumn, bool>(o => o.IsVisible, true);
        public static readonly BindableProperty IsReadOnlyProperty = BindingUtils.CreateProperty<GridColumn, bool>(o => o.IsReadOnly, false);
        public static readonly BindableProperty IsUnboundProperty = BindingUtils.CreateProperty<GridColumn, bool>(o => o.IsUnbound, false);
        public static readonly BindableProperty WidthProperty = BindingUtils.CreateProperty<GridColumn, double>(o => o.Width, 100.0);
        public static readonly BindableProperty AllowAutoFilterProperty = BindingUtils.CreateProperty<GridColumn, bool>(o => o.AllowAutoFilter, true);
        public static readonly BindableProperty ImmediateUpdateAutoFilterProperty = BindingUtils.CreateProperty<GridColumn, bool>(o => o.ImmediateUpdateAutoFilter, true);
        public static readonly BindableProperty AutoFilterValueProperty = BindingUtils.CreateProperty<GridColumn, object>(o => o.AutoFilterValue, null);
        public static readonly BindableProperty AutoFilterConditionProperty = BindingUtils.CreateProperty<GridColumn, AutoFilterCondition>(o => o.AutoFilterCondition, AutoFilterCondition.Default);
        public static readonly BindableProperty ColumnFilterModeProperty = BindingUtils.CreateProperty<GridColumn, ColumnFilterMode>(o => o.ColumnFilterMode, ColumnFilterMode.Value);

        public string FieldName { get { return (string)GetValue(FieldNameProperty); } set { SetValue(FieldNameProperty, value); } }
        public string Caption { get { return (string)GetValue(CaptionProperty); } set { SetValue(CaptionProperty, value); } }
        public string DisplayFormat { get { return (string)GetValue(DisplayFormatProperty); } set { SetValue(DisplayFormatProperty, value); } }
        public DataTemplate HeaderTemplate { get { return (DataTemplate)GetValue(HeaderTemplateProperty); } set { SetValue(HeaderTemplateProperty, value); } }
        public ColumnSortOrder SortOrder { get { return (ColumnSortOrder)GetValue(SortOrderProperty); } set { SetValue(SortOrderProperty, value); } }
        public int SortIndex { get { return (int)GetValue(SortIndexProperty); } set { SetValue(SortIndexProperty, value); } }
        public ColumnSortMode SortMode { get { return (ColumnSortMode)GetValue(SortModeProperty); } set { SetValue(SortModeProperty, value); } }
        public bool IsGrouped { get { return (bool)GetValue(IsGroupedProperty); } set { SetValue(IsGroupedProperty, value); } }
        public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public bool IsUnbound { get { return (bool)GetValue(IsUnboundProperty); } set { SetValue(IsUnboundProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public bool AllowAutoFilter { get { return (bool)GetValue(AllowAutoFilterProperty); } set { SetValue(AllowAutoFilterProperty, value); } }
        public bool ImmediateUpdateAutoFilter { get { return (bool)GetValue(ImmediateUpdateAutoFilterProperty); } set { SetValue(ImmediateUpdateAutoFilterProperty, value); } }
        public object AutoFilterValue { get { return GetValue(AutoFilterValueProperty); } set { SetValue(AutoFilterValueProperty, value); } }
        public AutoFilterCondition AutoFilterCondition { get { return (AutoFilterCondition)GetValue(AutoFilterConditionProperty); } set { SetValue(AutoFilterConditionProperty, value); } }
        public ColumnFilterMode ColumnFilterMode { get { return (ColumnFilterMode)GetValue(ColumnFilterModeProperty); } set { SetValue(ColumnFilterModeProperty, value); } }

        /// <summary>
        /// Falls back to FieldName when Caption is null or empty. For example, Caption "" and
        /// FieldName "Price" give "Price".
        /// </summary>
        public string ActualCaption { get { return string.IsNullOrEmpty(Caption) ? FieldName : Caption; } }
        public virtual bool ActualIsReadOnly { get { return IsReadOnly; } }
        /// <summary>
        /// The layout calculator writes this value through ILayoutCalculatorItem.ActualWidth below;
        /// Width holds only the requested size.
        /// </summary>
        public double ActualWidth { get; internal set; }
        public PropertyInfo PropertyAccessor { get; private set; }
        public void SetPropertyAccessor(PropertyInfo accessor) {
            PropertyAccessor = accessor;
        }
        /// <summary>
        /// True only during SetInternalSortSettings. GridColumnCollection.OnColumnPropertyChanged
        /// reads it to decide whether to relay a change.
        /// </summary>
        internal bool isInternalSortChange;
        /// <summary>
        /// Sets the sort settings without the collection relaying the change to the sorting manager.
        /// </summary>
        internal void SetInternalSortSettings(int sortIndex, ColumnSortOrder sortOrder) {
            // The flag is raised before both assignments and cleared after them, because the
            // collection reads it while each SetValue raises PropertyChanged.
            isInternalSortChange = true;
            SortIndex = sortIndex;
            SortOrder = sortOrder;
            isInternalSortChange = false;
        }
        /// <summary>
        /// A new descriptor is built on every read. Only Descending sets the descending flag, so
        /// None and Ascending both sort ascending.
        /// </summary>
        public SortDescriptor<IRowData> SortComparer { get { return new SortDescriptor<IRowData>(FieldName, SortOrder == ColumnSortOrder.Descending, this); } }
        public GroupDescriptor<IRowData> GroupComparer { get { return new GroupDescriptor<IRowData>(FieldName, SortOrder == ColumnSortOrder.Descending, this); } }
        /// <summary>
        /// Default resolves to Value here. PickerColumn resolves Default to DisplayText instead.
        /// </summary>
        public virtual ColumnSortMode ActualSortMode { get { return SortMode == ColumnSortMode.Default ? ColumnSortMode.Value : SortMode; } }
        /// <summary>
        /// Reads the raw value by FieldName and hands it, with DisplayFormat, to DisplayTextHelper.
        /// For example, Price is formatted with "{0:N2}".
        /// </summary>
        public virtual object GetFormattedFieldValue(IRowData row) { return DisplayTextHelper.Instance.GetDisplayText(DisplayFormat, row.GetFieldValue(FieldName)); }
        /// <summary>
        /// Start in the base class; NumberColumn returns End, SwitchColumn and ImageColumn return
        /// Center. None of the shown overrides reads isEditor.
        /// </summary>
        public virtual LayoutOptions GetControlContentAlignment(bool isEditor) { return LayoutOptions.Start; }
        public abstract void Visit(IGridColumnVisitor visitor);
        /// <summary>
        /// A fixed lower bound of 20 for the layout calculator, whatever Width is set to.
        /// </summary>
        double ILayoutCalculatorItem.MinWidth { get { return 20; } }
        double ILayoutCalculatorItem.ActualWidth { get { return ActualWidth; } set { ActualWidth = value; } }
    }
    public class TextColumn : GridColumn {
        public override void Visit(IGridColumnVisitor visitor) { visitor.Visit(this); }
    }
    public class NumberColumn : GridColumn {
        public override LayoutOptions GetControlContentAlignment(bool isEditor) { return LayoutOptions.End; }
        public override void Visit(IGridColumnVisitor visitor) { visitor.Visit(this); }
    }
    public class DateColumn : GridColumn {
        public override void Visit(IGridColumnVisitor visitor) { visitor.Visit(this); }
    }
    public class SwitchColumn : GridColumn {
        public override LayoutOptions GetControlContentAlignment(bool isEditor) { return LayoutOptions.Center; }
        public override void Visit(IGridColumnVisitor visitor) { visitor.Visit(this); }
    }
    public class ImageColumn : GridColumn {
        public override LayoutOptions GetControlContentAlignment(bool isEditor) { return LayoutOptions.Center; }
        public override void Visit(IGridColumnVisitor visitor) { visitor.Visit(this); }
    }
    public class PickerColumn : GridColumn {
        public static readonly BindableProperty ItemsSourceProperty = BindingUtils.CreateProperty<PickerColumn, IEnumerable>(o => o.ItemsSource, null);
        public static readonly BindableProperty DisplayMemberProperty = BindingUtils.CreateProperty<PickerColumn, string>(o => o.DisplayMember, null);
        public static readonly BindableProperty ValueMemberProperty = BindingUtils.CreateProperty<PickerColumn, string>(o => o.ValueMember, null);
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public string DisplayMember { get { return (string)GetValue(DisplayMemberProperty); } set { SetValue(DisplayMemberProperty, value); } }
        public string ValueMember { get { return (string)GetValue(ValueMemberProperty); } set { SetValue(ValueMemberProperty, value); } }
        /// <summary>
        /// Sorting by display text orders picker rows by the shown name, such as "New" or "Paid",
        /// rather than by the stored Id.
        /// </summary>
        public override ColumnSortMode ActualSortMode { get { return SortMode == ColumnSortMode.Default ? ColumnSortMode.DisplayText : SortMode; } }
        /// <summary>
        /// The DisplayMember of the item in ItemsSource whose ValueMember equals the row's value.
        /// </summary>
        public override object GetFormattedFieldValue(IRowData row) {
            return GetDisplayMember(row.GetFieldValue(FieldName));
        }
        /// <summary>
        /// Scans ItemsSource in order and returns the first match, so a later item with a duplicate
        /// ValueMember is never reached. Returns null when ItemsSource is null or no item matches.
        /// For example, value 1 against { Id = 1, Name = "Paid" } with ValueMember "Id" and
        /// DisplayMember "Name" gives "Paid".
        /// </summary>
        internal object GetDisplayMember(object value) {
            if(ItemsSource != null) {
                foreach(object item in ItemsSource) {
                    // Static object.Equals accepts null on either side, and two nulls are equal. A
                    // boxed int 1 does not equal a boxed long 1, so the stored type must match the
                    // member type.
                    if(Equals(PickerBaseEdit.GetMember(item, ValueMember), value))
                        return PickerBaseEdit.GetMember(item, DisplayMember);
                }
            }
            return null;
        }
        public override void Visit(IGridColumnVisitor visitor) { visitor.Visit(this); }
    }
    public class TemplateColumn : GridColumn {
        public static readonly BindableProperty DisplayTemplateProperty = BindingUtils.CreateProperty<TemplateColumn, DataTemplate>(o => o.DisplayTemplate, null);
        public static readonly BindableProperty EditTemplateProperty = BindingUtils.CreateProperty<TemplateColumn, DataTemplate>(o => o.EditTemplate, null);
        public DataTemplate DisplayTemplate { get { return (DataTemplate)GetValue(DisplayTemplateProperty); } set { SetValue(DisplayTemplateProperty, value); } }
        public DataTemplate EditTemplate { get { return (DataTemplate)GetValue(EditTemplateProperty); } set { SetValue(EditTemplateProperty, value); } }
        public override void Visit(IGridColumnVisitor visitor) { visitor.Visit(this); }
    }
    /// <summary>
    /// Columns of a grid; ColumnPropertyChanged relays every column's PropertyChanged with the
    /// column as sender, except the changes made by SetInternalSortSettings.
    /// </summary>
    public class GridColumnCollection : ObservableCollection<GridColumn> {
        public event PropertyChangedEventHandler ColumnPropertyChanged;
        /// <summary>
        /// Returns the first column whose FieldName equals fieldName by ordinal string comparison,
        /// or null if none matches. A later column with the same FieldName is never returned.
        /// </summary>
        public GridColumn this[string fieldName] {
            get {
                foreach(GridColumn column in this) {
                    if(column.FieldName == fieldName)
                        return column;
                }
                return null;
            }
        }
        protected override void InsertItem(int index, GridColumn item) {
            // The hook is added before base.InsertItem, so a change made to the column by a
            // CollectionChanged handler is already relayed. Adding the same column twice hooks it
            // twice, and each of its changes is then relayed twice.
            item.PropertyChanged += OnColumnPropertyChanged;
            base.InsertItem(index, item);
        }
        protected override void SetItem(int index, GridColumn item) {
            // The replaced column is unhooked before the new one is hooked, so replacing a column
            // with itself leaves exactly one hook.
            this[index].PropertyChanged -= OnColumnPropertyChanged;
            item.PropertyChanged += OnColumnPropertyChanged;
            base.SetItem(index, item);
        }
        protected override void RemoveItem(int index) {
            this[index].PropertyChanged -= OnColumnPropertyChanged;
            base.RemoveItem(index);
        }
        protected override void ClearItems() {
            // Each column is unhooked before base.ClearItems empties the list, because after that
            // the columns can no longer be enumerated.
            foreach(GridColumn column in this)
                column.PropertyChanged -= OnColumnPropertyChanged;
            base.ClearItems();
        }
        void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // The cast holds because only GridColumn items are ever hooked. Changes made under the
            // internal-sort flag stop here.
            if(((GridColumn)sender).isInternalSortChange) return;
            if(ColumnPropertyChanged != null) ColumnPropertyChanged(sender, e);
        }
    }
}
