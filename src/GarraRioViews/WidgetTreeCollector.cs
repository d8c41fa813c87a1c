/*
 * Collects widgets of a given type from a container tree, depth-first in child order.
 */
namespace GarraRioViews
{
    using System.Collections.Generic;
    using Gdk;
    using Gtk;

    internal sealed class WidgetTreeCollector
    {
        
        private static void GetChildrenOfType<T>(Container parent, List<T> found) where T : Widget
        {
            foreach (var child in parent.Children)
            {
                // A match is not searched any further, so a T nested inside another T is not
                // collected.
                if (child is T t)
                    found.Add(t);
                else if (child is Container container)
                    GetChildrenOfType(container, found);

            }
        }

        public static List<T> GetDescendants<T>(Container parent) where T : Widget
        {
            var found = new List<T>();
            GetChildrenOfType(parent, found);
            return found;
        }
    }
}
