// Stand-in for the outside DevExpress.Mobile.Core gesture types: gesture data, the recognizer service contract and state-based control handlers.
using Xamarin.Forms;

namespace DevExpress.Mobile.Core {
    public enum Gesture { SingleTap, DoubleTap, LongTap, Scale, HorisontalDrag }
    public enum GestureState { Started, Changed, Ended, Canceled }

    public class GestureData {
        public View AffectedView { get; set; }
        public GestureState State { get; set; }
    }
    public class TapGestureData : GestureData {
        public Point Location { get; set; }
    }
    public class ScaleGestureData : GestureData {
        public Point Center { get; set; }
        public Point CurrentSpan { get; set; }
        public Point PreviousSpan { get; set; }
    }
    public class DragGestureData : GestureData {
        public Point Location { get; set; }
        public double Distanse { get; set; }
    }

    public interface IGestureHandler {
        bool HandleGesture(Gesture gesture, GestureData data);
    }
    public interface IGestureRecognizerService {
        void RegisterGestureHandler(View view, IGestureHandler handler);
        void UnregisterGestureHandler(View view);
    }

    public abstract class ControlGestureHandler<T> : IGestureHandler where T : View {
        readonly T control;
        ControlGestureHandlerState<T> state;

        protected ControlGestureHandler(T control) {
            this.control = control;
        }
        public T Control { get { return control; } }
        public ControlGestureHandlerState<T> State {
            get {
                if(state == null)
                    state = CreateDefaultState();
                return state;
            }
        }
        public virtual bool HandleGesture(Gesture gesture, GestureData data) {
            switch(gesture) {
                case Gesture.SingleTap:
                    return data is TapGestureData && State.OnSingleTap((TapGestureData)data);
                case Gesture.DoubleTap:
                    return data is TapGestureData && State.OnDoubleTap((TapGestureData)data);
                case Gesture.LongTap:
                    return data is TapGestureData && State.OnLongTap((TapGestureData)data);
                case Gesture.Scale:
                    return data is ScaleGestureData && State.OnScale((ScaleGestureData)data);
                case Gesture.HorisontalDrag:
                    return data is DragGestureData && State.OnHorisontalDrag((DragGestureData)data);
            }
            return false;
        }
        public void SwitchState(ControlGestureHandlerState<T> state) {
            this.state = state;
        }
        public void SwitchToDefaultState() {
            state = CreateDefaultState();
        }
        protected abstract ControlGestureHandlerState<T> CreateDefaultState();
    }

    public abstract class ControlGestureHandlerState<T> where T : View {
        readonly ControlGestureHandler<T> handler;

        protected ControlGestureHandlerState(ControlGestureHandler<T> handler) {
            this.handler = handler;
        }
        protected ControlGestureHandler<T> Handler { get { return handler; } }
        protected T Control { get { return handler.Control; } }

        public virtual bool OnSingleTap(TapGestureData data) { return false; }
        public virtual bool OnDoubleTap(TapGestureData data) { return false; }
        public virtual bool OnLongTap(TapGestureData data) { return false; }
        public virtual bool OnScale(ScaleGestureData data) { return false; }
        public virtual bool OnHorisontalDrag(DragGestureData data) { return false; }
    }
}
