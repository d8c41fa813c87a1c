using System;
using System.Linq.Expressions;

namespace Velbebex.MVVM.Helpers
{
    /// <summary>Property names from expressions.</summary>
    public static class PropertyName
    {
        /// <summary>The name of the property read by <paramref name="expression"/>.</summary>
        public static string Of<T>(Expression<Func<T>> expression) =>
            Extensions.ExpressionExtensions.GetPropertyNameFromExpression(expression);
    }
}
