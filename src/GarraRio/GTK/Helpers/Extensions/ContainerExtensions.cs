/*
 * Removes every widget of a sequence from a GTK container one at a time, in enumeration order,
 * through Container.Remove.
 */
using System.Collections.Generic;
using Gtk;

namespace GarraRio.GTK.Helpers.Extensions;

public static class ContainerExtensions
{
    public static void RemoveRange(this Gtk.Container container, IEnumerable<Widget> widgets)
    {
        foreach (Widget widget in widgets)
        {
            container.Remove(widget);
        }
    }
}
