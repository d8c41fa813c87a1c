using System.Collections.Generic;
using Gtk;

namespace GarraRio.GTK.Helpers.Extensions
{
    /// <summary>Adds or removes several CSS classes of a widget's style context at once.</summary>
    public static class StyleContextExtensions
    {
        public static void AddClasses(this StyleContext context, params string[] classNames) =>
            AddClasses(context, (IEnumerable<string>)classNames);

        public static void AddClasses(this StyleContext context, IEnumerable<string> classNames)
        {
            if (context == null || classNames == null) return;
            foreach (var name in classNames)
            {
                if (!string.IsNullOrEmpty(name)) context.AddClass(name);
            }
        }

        public static void SafeRemoveClasses(this StyleContext context, params string[] classNames) =>
            SafeRemoveClasses(context, (IEnumerable<string>)classNames);

        /// <summary>Removes those of the classes that the context has; the others are skipped.</summary>
        public static void SafeRemoveClasses(this StyleContext context, IEnumerable<string> classNames)
        {
            if (context == null || classNames == null) return;
            foreach (var name in classNames)
            {
                if (!string.IsNullOrEmpty(name) && context.HasClass(name)) context.RemoveClass(name);
            }
        }
    }
}
