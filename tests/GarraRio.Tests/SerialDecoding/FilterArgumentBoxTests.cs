/*
 * Builds the filter query view by reflection over a view model with an empty query and shows it in
 * a real GTK window. It then checks that focusing the entry leaves the hint text visible but
 * unselected, while the model's query stays empty.
 */
using System;
using System.Linq;
using GarraRio.GTK.Controls;
using GarraRio.Tests.Framework;
using GarraRio.Tests.MainWindow;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter.Setup.Options;
using Xunit;

namespace GarraRio.Tests.SerialDecoding
{
    /// <summary>The filter popover's argument box (SerialDecodingQueryView over its view model).</summary>
    [Collection("Gtk")]
    public class FilterArgumentBoxTests
    {
        [Fact]
        public void The_empty_box_keeps_its_hint_unselected_when_it_takes_focus()
        {
            // A selected hint was drawn as a black box (selection colours equal to the text colour).
            GtkFixture.Init();
            var vm = new SerialDecodingFilterQueryViewModel(string.Empty);
            // Passing true makes GetType throw when the view type is absent, so a missing type
            // fails here rather than with a null later.
            var viewType = typeof(PlaceholderEntry).Assembly.GetType("GarraRioViews.SerialDecodingQueryView", true);
            var view = (Gtk.Widget)Activator.CreateInstance(viewType, vm);
            var window = new Gtk.Window("filter");
            window.Add(view);
            window.ShowAll();
            try
            {
                var entry = MainWindowRun.Descendants(view).OfType<Gtk.Entry>().Single();

                entry.GrabFocus();

                // The hint is held in the entry's own Text, so a non-empty Text beside an empty
                // Query shows that the hint is not taken as input.
                Assert.NotEqual(string.Empty, entry.Text);
                // GetSelectionBounds returns false when no text is selected.
                Assert.False(entry.GetSelectionBounds(out _, out _));
                Assert.Equal(string.Empty, vm.Query);
            }
            finally
            {
                window.Destroy();
            }
        }
    }
}
