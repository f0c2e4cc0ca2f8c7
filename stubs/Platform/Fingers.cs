// Stand-in for the grid's platform part (the gesture recognizer service that DevExpress.Mobile.Forms.Init()
// registers) and for a finger: a gesture at a point of a view goes to the nearest registered handler, a
// tap to the nearest view with a TapGestureRecognizer if that is nearer.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using DevExpress.Mobile.Core;
using Xamarin.Forms;
using GestureState = DevExpress.Mobile.Core.GestureState;

namespace StandInPlatform {
    class GestureService : IGestureRecognizerService {
        internal readonly ConditionalWeakTable<View, IGestureHandler> Handlers = new ConditionalWeakTable<View, IGestureHandler>();
        public void RegisterGestureHandler(View view, IGestureHandler handler) {
            Handlers.Remove(view);
            Handlers.Add(view, handler);
        }
        public void UnregisterGestureHandler(View view) {
            Handlers.Remove(view);
        }
    }

    // A renderer's own tap: fires the view's single-tap recognizers.
    class TapRecognizers : IGestureHandler {
        readonly View view;
        public TapRecognizers(View view) {
            this.view = view;
        }
        public bool HandleGesture(Gesture gesture, GestureData data) {
            foreach(TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == 1).ToList())
                tap.SendTapped(view);
            return true;
        }
    }

    public static partial class Platform {
        internal static readonly GestureService Gestures = new GestureService();

        public static bool Tap(View view, Point location) { return Send(view, location, Gesture.SingleTap, TapData, 1); }
        public static bool DoubleTap(View view, Point location) { return Send(view, location, Gesture.DoubleTap, TapData, 1); }
        public static bool LongTap(View view, Point location) { return Send(view, location, Gesture.LongTap, TapData, 1); }
        static GestureData TapData(Point point, int i) { return new TapGestureData { Location = point }; }
        // Started at the start span, Changed and Ended at the end span; PreviousSpan is the last span.
        public static bool Pinch(View view, Point center, double startSpanX, double endSpanX) {
            double[] spans = { startSpanX, startSpanX, endSpanX, endSpanX };
            return Send(view, center, Gesture.Scale, (p, i) => new ScaleGestureData { Center = p, PreviousSpan = new Point(spans[i], 0), CurrentSpan = new Point(spans[i + 1], 0) }, 3);
        }
        // Started with distance 0, Changed and Ended with the whole distance; the finger moves along X.
        public static bool Drag(View view, Point start, double distance) {
            return Send(view, start, Gesture.HorisontalDrag, (p, i) => new DragGestureData { Location = new Point(p.X + (i == 0 ? 0 : distance), p.Y), Distanse = i == 0 ? 0 : distance }, 3);
        }

        // A tap is one Ended event; other gestures are Started, Changed, Ended. True if any was handled.
        static bool Send(View view, Point point, Gesture gesture, Func<Point, int, GestureData> create, int count) {
            IGestureHandler handler = Find(ref view, ref point, gesture == Gesture.SingleTap);
            if(handler == null) return false;
            bool handled = false;
            for(int i = 0; i < count; i++) {
                GestureData data = create(point, i);
                data.AffectedView = view;
                data.State = count == 1 ? GestureState.Ended : new[] { GestureState.Started, GestureState.Changed, GestureState.Ended }[i];
                handled |= handler.HandleGesture(gesture, data);
            }
            return handled;
        }

        // The finger lands on the topmost visible descendant under the point; from there the gesture goes up
        // to the nearest view with a handler (or, for a tap, with a tap recognizer), the point moving into
        // that view's coordinates (a ScrollView shows its content shifted by its scroll position).
        static IGestureHandler Find(ref View view, ref Point point, bool tap) {
            Start();
            for(View child = view; child != null; ) {
                view = child;
                child = null;
                if(view is ScrollView scroll) point = new Point(point.X + scroll.ScrollX, point.Y + scroll.ScrollY);
                foreach(Element e in ((IElementController)view).LogicalChildren.Reverse())
                    if(e is View v && v.IsVisible && !v.InputTransparent && v.Bounds.Contains(point)) {
                        child = v;
                        point = new Point(point.X - v.X, point.Y - v.Y);
                        break;
                    }
            }
            Element element = view;
            while(element != null) {
                IGestureHandler handler;
                if(element is View current && Gestures.Handlers.TryGetValue(current, out handler)) {
                    view = current;
                    return handler;
                }
                if(tap && element is View tapped && tapped.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.NumberOfTapsRequired == 1)) {
                    view = tapped;
                    return new TapRecognizers(tapped);
                }
                if(element is VisualElement visual) point = new Point(point.X + visual.Bounds.X, point.Y + visual.Bounds.Y);
                if(element.Parent is ScrollView scroll) point = new Point(point.X - scroll.ScrollX, point.Y - scroll.ScrollY);
                element = element.Parent;
            }
            return null;
        }
    }
}
