// Stand-in for the Xamarin.Forms platform and its renderers (also those of GridControl,
// SegmentedButtonControl and pull to refresh): installs the platform services, shows a page (enables
// its elements for layout and lays it out at a screen size) and answers ScrollView requests.
using System;
using System.Runtime.CompilerServices;
using DevExpress.Mobile.DataGrid;
using DevExpress.Mobile.DataGrid.Internal;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandInPlatform {
    // What a shown SegmentedButtonControl told its native control.
    public class SegmentedCallback : ISegmentedControlNativeCallback {
        public int CollectionChangedCount { get; private set; }
        public SegmentedButton LastButton { get; private set; }
        public int LastIndex { get; private set; } = -1;
        public void NotifyButtonCollectionChanged() { CollectionChangedCount++; }
        public void NotifyButtonPropertyChanged(SegmentedButton button, int index) {
            LastButton = button;
            LastIndex = index;
        }
    }

    public static partial class Platform {
        static bool started;
        internal static readonly MainThread MainThread = new MainThread();
        static readonly ConditionalWeakTable<Element, object> attached = new ConditionalWeakTable<Element, object>();

        // Makes the calling thread the app's main thread and runs what other threads posted to it.
        public static void Start() {
            MainThread.Claim();
            MainThread.RunUntil(() => false, 0);
            if(started) return;
            started = true;
            Device.PlatformServices = new StandInServices();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
        }

        public static void Show(Page page, double width = 480, double height = 800) {
            Start();
            if(page.Parent == null) Application.Current = new Application { MainPage = page };
            else if(page.Parent is Application app) Application.Current = app;
            Attach(page);
            page.Layout(new Rectangle(0, 0, width, height));
        }

        // Runs what other threads post to the main thread until done() holds or the timeout passes;
        // true if it holds.
        public static bool RunUntil(Func<bool> done, int timeoutMilliseconds = 3000) {
            Start();
            return MainThread.RunUntil(done, timeoutMilliseconds);
        }

        // A finger scrolls the view (within its content); Scrolled is raised.
        public static void Scroll(ScrollView view, double y) {
            Start();
            ScrollTo(view, view.ScrollX, y);
        }

        // A finger pulling the list down.
        public static void Pull(PullToRefreshView pullView, int progress) {
            Start();
            pullView.Progress = progress;
        }

        // The callback set on a shown SegmentedButtonControl; null if it was never shown.
        public static SegmentedCallback GetSegmentedCallback(SegmentedButtonControl control) {
            object callback;
            return attached.TryGetValue(control, out callback) ? (SegmentedCallback)callback : null;
        }

        static void ScrollTo(ScrollView view, double x, double y) {
            x = Math.Max(0, Math.Min(x, view.ContentSize.Width - view.Width));
            y = Math.Max(0, Math.Min(y, view.ContentSize.Height - view.Height));
            ((IScrollViewController)view).SetScrolledPosition(x, y);
        }

        static void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e) {
            ScrollView view = (ScrollView)sender;
            IScrollViewController controller = view;
            Point point = e.Mode == ScrollToMode.Element ? controller.GetScrollPositionForElement((VisualElement)e.Element, e.Position) : new Point(e.ScrollX, e.ScrollY);
            ScrollTo(view, point.X, point.Y);
            controller.SendScrollFinished();
        }

        // Does once per element what its renderer would do when created.
        static void Attach(Element element) {
            if(!attached.TryGetValue(element, out _)) {
                SegmentedCallback callback = element is SegmentedButtonControl ? new SegmentedCallback() : null;
                attached.Add(element, callback);
                if(element is VisualElement visual) {
                    visual.IsPlatformEnabled = true;
                    visual.FocusChangeRequested += OnFocusChangeRequested;
                }
                if(element is Page page) page.DescendantAdded += OnDescendantAdded;
                if(element is ScrollView scroll) ((IScrollViewController)scroll).ScrollToRequested += OnScrollToRequested;
                if(callback != null) ((SegmentedButtonControl)element).SetNativeCallback(callback);
                if(element is GridControl grid) {
                    GridControlHelper.SetRendererLoaded(true);
                    GridControlHelper.RegisterGestureHandlers(grid);
                }
            }
            foreach(Element child in ((IElementController)element).LogicalChildren)
                Attach(child);
        }

        static void OnDescendantAdded(object sender, ElementEventArgs e) {
            Attach(e.Element);
        }

        // A renderer focuses the native view and reports it back; one view has the focus at a time.
        static VisualElement focused;
        static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e) {
            if(e.Focus && focused != null && focused != sender) ((IElementController)focused).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            ((IElementController)sender).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
            focused = e.Focus ? (VisualElement)sender : null;
            e.Result = true;
        }
    }
}
