/*
 * Builds the trigger options panel view through the view locator, adds it to a window, calls
 * ShowAll as the options panel does, and checks which sections are drawn as the type and condition
 * change. The second test runs the full main window: it opens, closes and reopens the advanced
 * trigger panel, then records GTK critical log messages while a type is chosen. Shown finds
 * widgets by their runtime type name and counts one as shown only if it is drawable.
 */
using GarraRio.Tests.MainWindow;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GarraRio.Tests.Framework;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using Xunit;
using Bootstrap = Velbebex.ViewModels.Bootstrap;

namespace GarraRio.Tests.Triggers
{
    /// <summary>The trigger panel view with its view model, shown as the options panel shows it (ShowAll).</summary>
    [Collection("Gtk")]
    public class TriggerPanelViewTests
    {
        [Fact]
        public void The_panel_sections_show_and_hide_with_the_trigger_type()
        {
            MainWindowRun.StartProgram();
            var settings = new TriggerSettings();
            var model = new TriggerOptionsPanelViewModel(settings);
            var view = (Gtk.Widget)VelbebexIoC.Default.Resolve<IViewLocator>().CreateView(typeof(TriggerOptionsPanelViewModel), model);
            var window = new Gtk.Window("t");
            try
            {
                window.Add(view);
                // ShowAll makes every widget visible, so any section that is not drawn after this
                // was hidden by the view's own response to the view model.
                window.ShowAll();

                Assert.True(Shown(view, "TriggerChannelPanel"));
                Assert.False(Shown(view, "LogicTriggerView"));
                Assert.False(Shown(view, "TriggerPulseTime2View"));

                // Choosing the type through the command, and then through settings.SetType
                // directly, checks that both paths update the view.
                model.TriggerTypeVM.Choices.Single(c => c.TriggerType == TriggerType.Logic).SelectTriggerTypeCommand.Execute(null);

                Assert.True(Shown(view, "LogicTriggerView"));
                Assert.True(Shown(view, "LogicTriggerGateView"));
                Assert.False(Shown(view, "TriggerChannelPanel"));

                settings.SetType(TriggerType.PulseWidth);
                // The InRange condition is what brings in the second pulse time.
                settings.Condition = TriggerCondition.InRange;

                Assert.True(Shown(view, "TriggerPulseTime2View"));
                Assert.False(Shown(view, "LogicTriggerView"));
            }
            finally
            {
                window.Dispose();
                model.Dispose();
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void Choosing_a_type_in_the_reopened_trigger_panel_raises_no_gtk_critical()
        {
            MainWindowRun.Run(window =>
            {
                var summary = MainWindowRun.Descendants(window).OfType<Gtk.EventBox>().First(e => e.Accessible.Name == "AdvancedTriggerOptionsButton");
                // Open, close (its views are disposed) and open again with the same view model.
                MainWindowRun.SendLeftButton(summary, Gdk.EventType.ButtonRelease);
                // The three releases open the panel, close it, and open it again, and the view
                // model is then taken from OptionsPanelService.
                MainWindowRun.SendLeftButton(summary, Gdk.EventType.ButtonRelease);
                MainWindowRun.SendLeftButton(summary, Gdk.EventType.ButtonRelease);
                var panel = (TriggerOptionsPanelViewModel)OptionsPanelService.Instance.CurrentViewModel;
                var criticals = new List<string>();
                GLib.LogFunc log = (domain, level, message) => criticals.Add(message);
                // The handler only receives Critical messages in the "Gtk" domain, and finally
                // removes it even if choosing the type throws.
                uint handler = GLib.Log.SetLogHandler("Gtk", GLib.LogLevelFlags.Critical, log);
                try
                {
                    panel.TriggerTypeVM.Choices.Single(c => c.TriggerType == TriggerType.Window).SelectTriggerTypeCommand.Execute(null);
                    // Pumping runs the queued GTK work while the handler is still installed, so
                    // criticals raised late are also caught.
                    MainWindowRun.Pump();
                }
                finally
                {
                    GLib.Log.RemoveLogHandler("Gtk", handler);
                }

                Assert.Empty(criticals);
            });
        }

        /// <summary>Whether a widget of the type is drawn: it and all its parents are visible.</summary>
        private static bool Shown(Gtk.Widget root, string typeName)
        {
            // The name must match exactly, so subclasses of the named type are not counted.
            return MainWindowRun.Descendants(root).Where(w => w.GetType().Name == typeName).Any(w => w.IsDrawable);
        }
    }
}
