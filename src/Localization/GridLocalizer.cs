/*
 * Looks up a fixed string for each GridStringId from a static dictionary. All three enum values
 * are present; an id missing from the dictionary would make the lookup throw KeyNotFoundException.
 */
using System.Collections.Generic;

namespace DevExpress.Mobile.DataGrid.Localization {
    public enum GridStringId { GroupCaptionDisplayFormat, LoadMore_Row_Label, FilterPanel_AllItem }
    public static class GridLocalizer {
        static readonly Dictionary<GridStringId, string> strings = new Dictionary<GridStringId, string>() {
            { GridStringId.GroupCaptionDisplayFormat, "{0}: {1}" },
            { GridStringId.LoadMore_Row_Label, "Load More" },
            { GridStringId.FilterPanel_AllItem, "(All)" }
        };
        public static string GetString(GridStringId id) {
            return strings[id];
        }
    }
}
