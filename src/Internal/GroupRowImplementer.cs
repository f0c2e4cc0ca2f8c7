/*
 * Describes a grid group row through the export library's IGroupRow. It holds the grid and a row
 * handle, collects data rows added as children, and reads the collapse state and the group field
 * and value back from the grid by that handle.
 */
using DevExpress.Mobile.DataGrid.Localization;
using DevExpress.XtraExport.Helpers;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Xamarin.Forms;
namespace DevExpress.Mobile.DataGrid.Internal {
    public class GroupRowImplementer : DataRowImplementer, IGroupRow<DataRowImplementer> {
        List<DataRowImplementer> children;
        public GroupRowImplementer(GridControl grid, int handle) : base(grid, handle, -1) {
            this.children = new List<DataRowImplementer>();
        }
        public bool IsCollapsed { get { return grid.IsGroupCollapsed(rowCore); } }
        /// <summary>
        /// This always reports level 0, whatever the grouping depth.
        /// </summary>
        public override int GetRowLevel() {
            return 0;
        }
        public void AddChild(DataRowImplementer dataRow) {
            children.Add(dataRow);
        }
        public IEnumerable<DataRowImplementer> GetAllRows() {
            return this.children;
        }
        /// <summary>
        /// The grid's row height is rounded to the nearest integer; for example, 40.6 becomes 41.
        /// </summary>
        public int RowHeight { get { return (int)Math.Round(grid.RowHeight); } }
        FormatSettings IRowBase.FormatSettings { get { return null; } }
        int IRowBase.DataSourceRowIndex { get { return -1; } }
        public override bool IsGroupRow { get { return true; } }
        public string GetGroupRowHeader() {
            IGroupInfo groupInfo = grid.GetGroupInfo(rowCore);
            GridColumn column = grid.Columns[groupInfo.FieldName];
            string columnCaption = column != null ? column.ActualCaption : string.Empty;
            string valueFormat = column != null ? column.DisplayFormat : string.Empty;
            // The localized format receives the column caption and the formatted group value; a
            // field with no matching column gets an empty caption and an empty format.
            return string.Format(GridLocalizer.GetString(GridStringId.GroupCaptionDisplayFormat), columnCaption, DisplayTextHelper.Instance.GetDisplayText(valueFormat, groupInfo.Value));
        }
    }
}
