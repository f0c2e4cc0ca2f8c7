/*
 * Sets a reused editor cell to null unless its runtime type exactly equals the requested type, so
 * subclasses are cleared too.
 */
using System;
namespace DevExpress.Mobile.DataGrid.Internal {
    class CheckCellTypeHelper {
        public static void CheckCellType(ref IBaseEdit cell, Type type) {
            if(cell == null) return;
            if(!cell.GetType().Equals(type)) {
                cell = null;
            }
        }
    }
}
