// Stand-in for the outside DevExpress.Mobile.Core binding helper: creates a BindableProperty named after the getter's member.
using System;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace DevExpress.Mobile.Core {
    public static class BindingUtils {
        public static BindableProperty CreateProperty<TOwner, TValue>(Expression<Func<TOwner, TValue>> getter, TValue defaultValue) {
            return CreateProperty(getter, defaultValue, null);
        }
        public static BindableProperty CreateProperty<TOwner, TValue>(Expression<Func<TOwner, TValue>> getter, TValue defaultValue, Action<BindableObject, TValue, TValue> propertyChanged) {
            BindableProperty.BindingPropertyChangedDelegate changed = null;
            if(propertyChanged != null)
                changed = (b, o, n) => propertyChanged(b, Cast<TValue>(o), Cast<TValue>(n));
            return BindableProperty.Create(GetName(getter.Body), typeof(TValue), typeof(TOwner), defaultValue, propertyChanged: changed);
        }
        static T Cast<T>(object value) {
            return value == null ? default(T) : (T)value;
        }
        static string GetName(Expression body) {
            UnaryExpression unary = body as UnaryExpression;
            if(unary != null)
                body = unary.Operand;
            MemberExpression member = body as MemberExpression;
            if(member == null)
                throw new ArgumentException("The getter must be a member access.", "getter");
            return member.Member.Name;
        }
    }
}
