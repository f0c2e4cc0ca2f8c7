/*
 * Formats a cell value with displayFormat and, when the provider can customize, hands both value
 * and text to it for the final result; any exception yields the raw value.
 */
namespace DevExpress.Mobile.DataGrid.Internal {
    public static class CustomizeCellTextHelper {
        public static object Format(object value, string displayFormat, int rowHandle, string fieldName, ICustomCellTextProvider provider) {
            try {
                // With no format and no usable provider, the raw value is returned as is rather
                // than converted to text.
                if(string.IsNullOrEmpty(displayFormat))
                    if(provider == null || !provider.CanCustomize)
                        return value;
                string displayText = DisplayTextHelper.Instance.GetDisplayText(displayFormat, value);
                if(provider == null || !provider.CanCustomize)
                    return displayText;
                return provider.Customize(value, displayText, rowHandle, fieldName);
            }
            catch {
                return value;
            }
        }
    }
}
