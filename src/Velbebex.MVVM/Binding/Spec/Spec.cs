using System;
using System.Linq.Expressions;

namespace Velbebex.MVVM.Binding.Spec
{
    /// <summary>Helpers for writing binding specifications (the expressions the binding extensions take).</summary>
    public static class Spec
    {
        /// <summary>The name of the property that <paramref name="expression"/> reads.</summary>
        public static string NameOf<T>(Expression<Func<T>> expression) =>
            Extensions.ExpressionExtensions.GetPropertyNameFromExpression(expression);
    }
}
