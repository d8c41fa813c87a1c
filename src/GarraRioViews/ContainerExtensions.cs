using Gtk;

namespace GarraRioViews
{
    /// <summary>
    /// Helpers on GTK containers.
    /// </summary>
    public static class ContainerExtensions
    {
        /// <summary>Removes every child from the container (the children are not destroyed).</summary>
        public static void RemoveChildren(this Container container)
        {
            if (container == null) return;
            foreach (var child in container.Children) container.Remove(child);
        }
    }
}
