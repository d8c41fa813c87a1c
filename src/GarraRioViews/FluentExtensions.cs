using System;

namespace GarraRioViews
{
    /// <summary>
    /// Chaining helpers for building widgets: run an action on an object and go on with the object.
    /// </summary>
    public static class FluentExtensions
    {
        /// <summary>Runs <paramref name="action"/> on <paramref name="target"/> and returns it.</summary>
        public static T Call<T>(this T target, Action<T> action)
        {
            action?.Invoke(target);
            return target;
        }

        /// <summary>Same as <see cref="Call{T}"/>; reads better for configuration steps.</summary>
        public static T Apply<T>(this T target, Action<T> action)
        {
            action?.Invoke(target);
            return target;
        }
    }
}
