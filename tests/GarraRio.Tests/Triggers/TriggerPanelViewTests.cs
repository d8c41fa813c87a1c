using GarraRio.Tests.MainWindow;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GarraRio.Tests.Framework;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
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
                window.ShowAll();

                Assert.True(Shown(view, "TriggerChannelPanel"));
                Assert.False(Shown(view, "LogicTriggerView"));
                Assert.False(Shown(view, "TriggerPulseTime2View"));

                model.TriggerTypeVM.Choices.Single(c => c.TriggerType == TriggerType.Logic).SelectTriggerTypeCommand.Execute(null);

                Assert.True(Shown(view, "LogicTriggerView"));
                Assert.True(Shown(view, "LogicTriggerGateView"));
                Assert.False(Shown(view, "TriggerChannelPanel"));

                settings.SetType(TriggerType.PulseWidth);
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

        /// <summary>Whether a widget of the type is drawn: it and all its parents are visible.</summary>
        private static bool Shown(Gtk.Widget root, string typeName)
        {
            return MainWindowRun.Descendants(root).Where(w => w.GetType().Name == typeName).Any(w => w.IsDrawable);
        }
    }
}
