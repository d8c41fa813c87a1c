using System;

namespace Velbebex.MVVM.GTK.Templates
{
    /// <summary>Makes the widget of an item (e.g. of a list).</summary>
    public sealed class ItemTemplate
    {
        private readonly Func<object, Gtk.Widget> _create;

        public ItemTemplate(Func<object, Gtk.Widget> create)
        {
            _create = create ?? throw new ArgumentNullException(nameof(create));
        }

        /// <summary>A template that builds each item's registered view.</summary>
        public static ItemTemplate FromViewLocator() => new ItemTemplate(item => ViewLocation.WidgetLocator.CreateWidget(item));

        public Gtk.Widget Create(object item) => _create(item);
    }
}
