/*
 * Wraps an arbitrary collection object in an IGridDataSource. A null input gives null, and an
 * object that already implements IGridDataSource is returned unchanged. Otherwise a generic type
 * implementing IList<T> gets a GenericListGridDataSource built by reflection; failing that, any
 * non-generic IList gets an ObjectListGridDataSource. Anything else yields null. A single shared
 * factory is exposed through Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.Mobile.DataGrid {
    public class GridDataSourceFactory {
        static GridDataSourceFactory instance;
        /// <summary>
        /// Creates the shared factory on first access and returns the same object afterwards.
        /// </summary>
        public static GridDataSourceFactory Instance {
            get {
                if (instance == null) {
                    instance = new GridDataSourceFactory();
                }
                return instance;
            }
        }
        public IGridDataSource Create(object obj) {
            if (obj == null) {
                return null;
            }

            IGridDataSource result = obj as IGridDataSource;
            if (result != null) {
                return result;
            }


            TypeInfo objectType = obj.GetType().GetTypeInfo();

            result = TryCreateFromGenericList(obj, objectType);
            if (result != null) {
                return result;
            }


            result = TryCreateFromIList(obj, objectType);
            if (result != null) {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Closes GenericListGridDataSource&lt;&gt; over the type arguments of the object's own
        /// type, then assigns the object to the List property through reflection. For a
        /// List&lt;Customer&gt; this builds a GenericListGridDataSource&lt;Customer&gt; whose List
        /// is that same list.
        /// </summary>
        IGridDataSource TryCreateFromGenericList(object obj, TypeInfo typeInfo) {
            if (!typeInfo.IsGenericType || !IsImplementsIListT(typeInfo)) {
                return null;
            }
            var genericParameters = typeInfo.GenericTypeArguments;
            if (genericParameters.Length == 0) {
                return null;
            }
            Type genericDataSourceType = typeof(GenericListGridDataSource<>).MakeGenericType(genericParameters);
            object dataSource = System.Activator.CreateInstance(genericDataSourceType);
            genericDataSourceType.GetRuntimeProperty("List").SetValue(dataSource, obj);
            return dataSource as IGridDataSource;
        }

        /// <summary>
        /// Scans the implemented interfaces rather than the type itself and matches on the generic
        /// definition, so an IList&lt;&gt; of any element type counts.
        /// </summary>
        private bool IsImplementsIListT(TypeInfo typeInfo) {
            foreach (Type implementedType in typeInfo.ImplementedInterfaces) {
                TypeInfo implementedTypeInfo = implementedType.GetTypeInfo();
                if (implementedTypeInfo.IsGenericType && implementedTypeInfo.GetGenericTypeDefinition() == typeof(IList<>)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reached both for non-generic lists and for generic types rejected above. An int[], for
        /// example, is not a generic type, so it is handled here.
        /// </summary>
        IGridDataSource TryCreateFromIList(object obj, TypeInfo typeInfo) {
            if (!typeof(IList).GetTypeInfo().IsAssignableFrom(typeInfo)) {
                return null;
            }
            return new ObjectListGridDataSource() { List = obj as IList };
        }
    }
}
