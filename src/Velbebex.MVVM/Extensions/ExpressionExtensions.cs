using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Velbebex.MVVM.Extensions
{
    /// <summary>Reads property names, owners and values out of expressions such as <c>() => vm.Name</c>.</summary>
    public static class ExpressionExtensions
    {
        /// <summary>The name of the property that the expression reads, e.g. "Name" for <c>() => vm.Name</c>.</summary>
        public static string GetPropertyNameFromExpression<T>(Expression<Func<T>> expression) =>
            GetPropertyName(expression);

        /// <summary>The name of the property that the expression reads, e.g. "Name" for <c>vm => vm.Name</c>.</summary>
        public static string GetPropertyNameFromExpression<TSource, T>(Expression<Func<TSource, T>> expression) =>
            GetPropertyName(expression);

        /// <summary>The name of the last member that a lambda reads, or null when it reads none.</summary>
        public static string GetPropertyName(this LambdaExpression expression) =>
            GetMember(expression)?.Member.Name;

        /// <summary>The last member access of a lambda, seen through casts; null when there is none.</summary>
        public static MemberExpression GetMember(this LambdaExpression expression)
        {
            var body = expression?.Body;
            while (body is UnaryExpression unary &&
                   (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked ||
                    unary.NodeType == ExpressionType.TypeAs))
            {
                body = unary.Operand;
            }
            return body as MemberExpression;
        }

        /// <summary>
        /// The object that owns the member read by a parameterless lambda (e.g. vm for <c>() => vm.Name</c>),
        /// or <paramref name="parameter"/> when the member is read from the lambda's parameter.
        /// </summary>
        public static object GetOwner(this LambdaExpression expression, object parameter = null)
        {
            var member = GetMember(expression);
            if (member == null) return parameter;
            var ownerExpression = member.Expression;
            if (ownerExpression == null) return null;
            while (ownerExpression is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
                ownerExpression = unary.Operand;
            if (ownerExpression is ParameterExpression) return parameter;
            if (expression.Parameters.Count == 0)
            {
                try
                {
                    return Expression.Lambda<Func<object>>(Expression.Convert(ownerExpression, typeof(object))).Compile()();
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return Expression.Lambda(ownerExpression, expression.Parameters).Compile().DynamicInvoke(parameter);
        }

        /// <summary>Writes a value into the member that a parameterless lambda reads (e.g. <c>() => label.Text</c>).</summary>
        public static void SetValue(this LambdaExpression expression, object value)
        {
            var member = GetMember(expression) ?? throw new ArgumentException("The expression reads no property.", nameof(expression));
            var owner = GetOwner(expression);
            switch (member.Member)
            {
                case PropertyInfo property:
                    var setter = property.GetSetMethod(true) != null ? property : owner?.GetType().GetProperty(property.Name);
                    setter?.SetValue(owner, ConvertTo(value, property.PropertyType));
                    break;
                case FieldInfo field:
                    field.SetValue(owner, ConvertTo(value, field.FieldType));
                    break;
            }
        }

        /// <summary>Converts a value for assignment to <paramref name="type"/> (strings, numbers, nullables).</summary>
        public static object ConvertTo(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(string)) return value.ToString();
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsEnum) return Enum.ToObject(underlying, value);
            try
            {
                return System.Convert.ChangeType(value, underlying, System.Globalization.CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return value;
            }
        }
    }
}
