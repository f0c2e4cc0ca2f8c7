// Stand-in for the outside DevExpress.Mobile.Core service registry: one service object per type.
using System;
using System.Collections.Generic;

namespace DevExpress.Mobile.Core {
    public class GlobalServices {
        static readonly GlobalServices instance = new GlobalServices();
        public static GlobalServices Instance { get { return instance; } }

        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public T GetService<T>() where T : class {
            lock(services) {
                object service;
                return services.TryGetValue(typeof(T), out service) ? (T)service : null;
            }
        }
        public void AddService<T>(T service) where T : class {
            lock(services) {
                services[typeof(T)] = service;
            }
        }
        public void RemoveService<T>() where T : class {
            lock(services) {
                services.Remove(typeof(T));
            }
        }
    }
}
