// Stand-in for the outside DevExpress.Utils.Commands command base and its value-carrying UI state.
namespace DevExpress.Utils.Commands {
    public interface ICommandUIState {
    }

    public class DefaultValueBasedCommandUIState<T> : ICommandUIState {
        public T Value { get; set; }
    }

    public abstract class Command {
        public virtual bool CanExecute() {
            return true;
        }
        public void Execute() {
            ForceExecute(null);
        }
        public abstract void ForceExecute(ICommandUIState state);
    }
}
