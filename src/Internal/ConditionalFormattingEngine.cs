/*
 * Decides, for each grid cell, which format conditions apply and applies the first one whose rule
 * holds. On first use after Reset it builds a cache of conditions for each visible column's field
 * and a list of conditions flagged ApplyToRow. Each cell then gets the row conditions followed by
 * its column's conditions, in one reused list. ApplyConditionalFormatting checks them in that
 * order with ConditionalFormatConditionCalculator and passes the first match to
 * ConditionalFormatApplicator. SupportsFontConditionalFormatting only asks whether any of them
 * uses font attributes.
 */
using System.Collections.Generic;
using DevExpress.Mobile.Core;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class ConditionalFormattingEngine {
        readonly GridControl control;

        readonly Dictionary<string, IList<FormatConditionBase>> conditionsCache = new Dictionary<string, IList<FormatConditionBase>>();
        readonly List<FormatConditionBase> rowConditions = new List<FormatConditionBase>();
        readonly List<FormatConditionBase> finalConditions = new List<FormatConditionBase>();
        readonly ConditionalFormatConditionCalculator conditionCalculator;
        readonly ConditionalFormatApplicator conditionalFormatApplicator;
        
        public ConditionalFormattingEngine(GridControl control) {
            this.control = control;
            conditionCalculator = new ConditionalFormatConditionCalculator(control);
            conditionalFormatApplicator = new ConditionalFormatApplicator(control);
        }

        /// <summary>
        /// False until PrepareCaches finds at least one visible column. Reset clears it, so the
        /// next cell request rebuilds the caches.
        /// </summary>
        bool IsReady { get; set; }

        FormatConditionCollection FormatConditions {
            get { return control.FormatConditions; }
        }
        IReadOnlyList<GridColumn> VisibleColumns {
            get { return control.VisibleColumns; }
        }

        /// <summary>
        /// Call this after columns or format conditions change. The rebuild is put off until the
        /// next cell request.
        /// </summary>
        public void Reset() {
            IsReady = false;
        }
        public bool SupportsFontConditionalFormatting(CellView cell) {
            IList<FormatConditionBase> conditions = CalculateFinalConditionsList(cell);
            if(conditions == null || conditions.Count <= 0)
                return false;
            ConditionalFormatFontAttributesUsageCalculator calculator = new ConditionalFormatFontAttributesUsageCalculator();
            foreach (FormatConditionBase item in conditions) {
                if(calculator.Calculate(item))
                    return true;             
            }
            return false;
        }
        /// <summary>
        /// Returns null while no column is visible. The result is the shared finalConditions field,
        /// so the next call replaces its contents and it must not be kept across cells. Example:
        /// two row conditions plus one condition on the cell's field give a three-item list, with
        /// the row conditions first.
        /// </summary>
        IList<FormatConditionBase> CalculateFinalConditionsList(CellView cell) {
            if(!IsReady)
                PrepareCaches();
            if(!IsReady)
                return null;

            finalConditions.Clear();
            finalConditions.AddRange(rowConditions);

            string fieldName = cell.CellData.Index.FieldName;
            IList<FormatConditionBase> columnConditions;
            conditionsCache.TryGetValue(fieldName, out columnConditions);
            
            if(columnConditions != null && columnConditions.Count > 0)
                finalConditions.AddRange(columnConditions);

            return finalConditions;
        }
        public bool ApplyConditionalFormatting(CellView cell) {
            IList<FormatConditionBase> conditions = CalculateFinalConditionsList(cell);

            if(conditions == null || conditions.Count <= 0)
                return false;
            
            // Only the first condition that holds is applied, so a matching row condition wins
            // over any column condition after it.
            foreach (FormatConditionBase item in conditions) {
                if(conditionCalculator.Calculate(item, cell)) {
                    conditionalFormatApplicator.Apply(item, cell);
                    return true;                                   
                }
            }
            return false;
        }
        
        void PrepareCaches() {
            // IsReady is set before building. With zero visible columns the caches are cleared and
            // left empty, and every later cell request tries the build again.
            IsReady = VisibleColumns.Count > 0;
            conditionsCache.Clear();
            rowConditions.Clear();
            conditionCalculator.Reset();

            foreach (GridColumn column in VisibleColumns) {
                IList<FormatConditionBase> conditions = FormatConditions[column.FieldName];
                // Fields without conditions get no entry, so TryGetValue leaves columnConditions
                // null for them. Visible columns need distinct field names, because Dictionary.Add
                // throws on a duplicate key.
                if(conditions != null && conditions.Count > 0)
                    conditionsCache.Add(column.FieldName, conditions);
            }

            foreach(FormatConditionBase item in FormatConditions) {
                // Only FormatCondition and ExpressionConditionBase items are checked for
                // ApplyToRow, so other condition types never become row conditions. Row conditions
                // come from the whole collection, not only from conditions on visible columns.
                if(item is FormatCondition && (item as FormatCondition).ApplyToRow)
                    rowConditions.Add(item);
                if(item is ExpressionConditionBase && (item as ExpressionConditionBase).ApplyToRow)
                    rowConditions.Add(item);
            }
        }
    }
}
