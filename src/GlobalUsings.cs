// Xamarin.Forms has its own GestureState; the grid's gesture code means the recognizer's.
global using GestureState = DevExpress.Mobile.Core.GestureState;
// The grid's summary kinds are the exporter's summary item kinds.
global using SummaryType = DevExpress.XtraExport.Helpers.SummaryItemType;
