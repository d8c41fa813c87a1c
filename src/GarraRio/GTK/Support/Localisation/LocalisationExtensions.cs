using System;
using Gtk;
using Velbebex.MVVM.GTK;

namespace GarraRio.GTK.Support.Localisation
{
    /// <summary>
    /// Localizes a widget's text from a resource key (and again whenever the culture changes); the
    /// returned subscription ends the localization.
    /// </summary>
    public static class LocalisationExtensions
    {
        public static IDisposable Localize(this Widget widget, string key) =>
            GLibLocalizationExtensions.Localize(widget, key);

        public static IDisposable Localize(this Widget widget, string key, bool useMarkup) =>
            GLibLocalizationExtensions.Localize(widget, key, useMarkup);
    }
}
