/*
 * Keeps a header view in step with one grid column. The constructor copies the caption, sort image
 * and header template into the view, then a PropertyChanged handler refreshes only the part that
 * changed, re-reading ActualCaption when either Caption or FieldName changes.
 */
using System.ComponentModel;
namespace DevExpress.Mobile.DataGrid.Internal {
    public class GridColumnData : NotificationObject {
        public GridColumn Column { get; private set; }
        readonly HeaderView headerView;           

        public GridColumnData(GridColumn column, HeaderView headerView) {
            Column = column;
            this.headerView = headerView;
            this.headerView.SetCaption(column.ActualCaption);
            this.headerView.ChangeSortOrderImage(Column.SortOrder);
            this.headerView.SetTemplate(column.HeaderTemplate);
            Column.PropertyChanged += column_PropertyChanged;
        }
        void column_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName == "Caption" || e.PropertyName == "FieldName")
                headerView.SetCaption(Column.ActualCaption);
            if(e.PropertyName == "SortOrder")
                headerView.ChangeSortOrderImage(Column.SortOrder);
            if(e.PropertyName == "HeaderTemplate")
                headerView.SetTemplate(Column.HeaderTemplate);
        }
    }
}
