/*
 * Queues actions for execution through two shared dispatchers that are created on first access.
 * MainThreadDispatcher posts each action to the UI thread with Device.BeginInvokeOnMainThread.
 * BackgroudDispatcher collects actions in a locked queue and drains them in a batch, which a
 * thread-pool task posts to the main thread. Both dispatchers run the action at once, on the
 * caller's thread, when PlatformHelper.Platform is Platforms.Other.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using Xamarin.Forms;
using DevExpress.Mobile.Core;

namespace DevExpress.Mobile.DataGrid.Internal {
    public abstract class ActionDispatcher {
        static ActionDispatcher mainThreadDispatcher;
        static ActionDispatcher backgroundDispatcher;

        public abstract void Equeue(Action action);


        /// <summary>
        /// Created on the first read of the property and returned on every later read.
        /// </summary>
        public static ActionDispatcher MainThreadDispatcher {
            get {
                if(mainThreadDispatcher == null)
                    mainThreadDispatcher = new MainThreadDispatcher();
                return mainThreadDispatcher;
            }
        }
        public static ActionDispatcher BackgroudDispatcher {
            get {
                if(backgroundDispatcher == null)
                    backgroundDispatcher = new BackgroudDispatcher();
                return backgroundDispatcher;
            }
        }
    }

    public class MainThreadDispatcher : ActionDispatcher {
        public override void Equeue(Action action) {
            if(PlatformHelper.Platform == PlatformHelper.Platforms.Other)
                action.Invoke();
            else
                Device.BeginInvokeOnMainThread(action);
        }     
    }

    public class BackgroudDispatcher : ActionDispatcher {
        Queue<Action> queue;
        public BackgroudDispatcher() {
            queue = new Queue<Action>();
        }
        public override void Equeue(Action action) {
            if(PlatformHelper.Platform == PlatformHelper.Platforms.Other) {
                action.Invoke();
                return;
            }
                
            // Each Equeue schedules its own drain, but a drain takes everything queued so far, so
            // a later drain may find the queue empty. The lock is held while the actions run.
            lock(queue) {
                queue.Enqueue(action);
                Task.Run(() => Device.BeginInvokeOnMainThread(() => {
                    lock(queue) {
                        // The count is read once. Example: with two actions queued, one of which
                        // calls Equeue while running, this pass runs only those two, and the third
                        // waits for the drain its own Equeue scheduled.
                        int count = queue.Count;
                        for(int i = 0; i < count; i++) {
                            queue.Dequeue().Invoke();
                        }
                    }
                }));
            }
        }
    }
}
