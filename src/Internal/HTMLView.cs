/*
 * A view whose only state is a bindable WebViewSource Source property, which defaults to null.
 */
using DevExpress.Mobile.Core;
using Xamarin.Forms;

namespace DevExpress.Mobile.DataGrid.Internal {
    public class HTMLView : View {
        public static readonly BindableProperty SourceProperty = 
        BindingUtils.CreateProperty<HTMLView, WebViewSource>(p => p.Source, null);

        public WebViewSource Source {
            get { return (WebViewSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }        
    }
}
