/*
 * Tests of channel setup: digital thresholds, probe editing, intelligent probes, probe mismatch on
 * load, auto and default setup, and channel label presets. Each test either builds a lone
 * ChannelSettingsModel with NewModel, or starts the program's bootstrap through MainWindowRun and
 * resolves the shared models from VelbebexIoC.Default. View tests get their GTK widget from the
 * view locator, pump the main loop after each change, and then search the widget tree by type
 * name. Tests that start the program call Bootstrap.ShutDown in finally. Tests that set
 * ChannelDialogs.Presenter catch the dialog's view model instead of showing it, and set Presenter
 * back to null afterwards.
 */
using GarraRio.Tests.MainWindow;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GarraRio.Tests.Framework;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.Files;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.GarraRio.Model.Triggers;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Stubs.DemoDevice;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.ChannelOptions.Probes;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.Dialogs.ChannelSetup;
using Velbebex.ViewModels.SetupByChannelLabel;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Services.OptionsPanel;
using GarraRio.GTK.SetupByChannelLabel;
using Xunit;
using Bootstrap = Velbebex.ViewModels.Bootstrap;

namespace GarraRio.Tests.Channels
{
    /// <summary>Digital threshold entry, intelligent probe, probe mismatch on load, auto and default setup, and label presets.</summary>
    [Collection("Gtk")]
    public class ChannelSetupTests
    {
        /// <summary>
        /// Gives the test a model of its own and registers it in the container, so code that
        /// resolves ChannelSettingsModel during the test gets this instance.
        /// </summary>
        private static ChannelSettingsModel NewModel()
        {
            // The probe library path holds a fresh GUID ("N" form: 32 hex digits, no hyphens), so
            // no two models share a probes file.
            var model = new ChannelSettingsModel(new ProbeLibrary(Path.Combine(Path.GetTempPath(), "garrario-tests-" + Guid.NewGuid().ToString("N"), "probes.txt")));
            VelbebexIoC.Default.RegisterInstance(model);
            return model;
        }
        [Fact]
        public void The_digital_threshold_entry_shows_the_ports_threshold()
        {
            // The bootstrap registers the shared ChannelSettingsModel and the view locator that
            // the next lines resolve.
            MainWindowRun.StartProgram();
            var port = VelbebexIoC.Default.Resolve<ChannelSettingsModel>().DigitalPorts[0];
            var vm = new DigitalPortThresholdViewModel(port);
            var view = (Gtk.Widget)VelbebexIoC.Default.Resolve<IViewLocator>().CreateView(typeof(DigitalPortThresholdViewModel), vm);
            // The narrow 90-pixel window checks that the entry still gets more than 20 pixels of
            // width.
            var window = new Gtk.Window("t") { WidthRequest = 90 };
            try
            {
                window.Add(view);
                window.ShowAll();
                // One step up, then the main loop is drained so the view picks up the new
                // threshold before its text is read.
                vm.IncreaseThresholdValue.Execute(null);
                while (Gtk.Application.EventsPending())
                {
                    Gtk.Application.RunIteration();
                }

                // The entry's class is generic, so its type name carries a suffix and is matched
                // by prefix; Single also checks that the view holds exactly one.
                var entry = MainWindowRun.Descendants(view).OfType<Gtk.Label>().Single(l => l.GetType().Name.StartsWith("CalculatorEntry"));
                Assert.Equal("1.6 V", entry.Text);
                Assert.True(entry.Allocation.Width > 20, "the entry gets room for its value");
            }
            finally
            {
                // The window is disposed before the shutdown, while the program's services still
                // exist.
                window.Dispose();
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void Typing_in_the_probe_editors_gradient_and_table_cell_keeps_the_focus_there()
        {
            MainWindowRun.StartProgram();
            var model = VelbebexIoC.Default.Resolve<ChannelSettingsModel>();
            var editor = new CustomProbeEditorViewModel(model, model.ProbeLibrary, model.Channels[0], null);
            // The editor is shown through the view registered for TabbedLightboxViewModel.
            var view = (Gtk.Widget)VelbebexIoC.Default.Resolve<IViewLocator>().CreateView(typeof(TabbedLightboxViewModel), editor);
            var window = new Gtk.Window("t");
            try
            {
                window.Add(view);
                window.ShowAll();
                // Advances the editor so that the ProbesScalingEquationView searched below is in
                // the tree.
                editor.NextCommand.Execute(null);
                MainWindowRun.Pump();

                // Clearing the gradient makes the tab invalid, the next key valid again.
                var gradient = MainWindowRun.Descendants(MainWindowRun.Find(view, "ProbesScalingEquationView")).OfType<Gtk.Entry>()
                    .Single(e => e.Text == editor.Scaling.ProbesScalingEquationViewModel.Gradient);
                // The entry takes the focus before typing, so the later check on window.Focus
                // shows the focus outlived each round of validation.
                gradient.GrabFocus();
                foreach (var text in new[] { "", "2", "25" })
                {
                    gradient.Text = text;
                    // Pumping after each text lets that text's validation reach the view before
                    // the next one is set.
                    MainWindowRun.Pump();
                }

                Assert.True(window.Focus == gradient, "the gradient keeps the focus");
                Assert.Equal("25", editor.Scaling.ProbesScalingEquationViewModel.Gradient);

                // Switches the scaling tab to its table, whose entries are searched next.
                editor.Scaling.ShowTableCommand.Execute(null);
                MainWindowRun.Pump();
                // The grid lists its cells last attached first: the first entry is the trailing row's output.
                var cell = MainWindowRun.Descendants(MainWindowRun.Find(view, "ProbesScalingTableView")).OfType<Gtk.Entry>().First();
                cell.GrabFocus();
                foreach (var text in new[] { "1", "10" })
                {
                    cell.Text = text;
                    MainWindowRun.Pump();
                }

                Assert.True(window.Focus == cell, "the table cell keeps the focus");
                // The typed "10" has reached the view model's first table row, not just the
                // widget.
                Assert.Equal("10", editor.Scaling.ProbesScalingTableViewModel.TableItems[0].OutputValue);
            }
            finally
            {
                window.Dispose();
                // The editor is disposed before the shutdown.
                editor.Dispose();
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void The_demo_devices_intelligent_probe_on_D_is_named_and_calibrates_the_channel()
        {
            // Uses a lone model, so this test needs no GTK and no program start.
            var model = NewModel();
            // The demo device's info is what puts a probe named "Demo" on channel D (index 3) and
            // none on channel A (index 0).
            model.ApplyDeviceInfo(DemoDeviceDriver.CreateInfo());
            // A fixed 0.02 V stands in for the measured DC level, so calibration has a known value
            // to store as the zero offset.
            model.MeasureDcLevel = i => 0.02;
            var vm = new VelbebexConnectProbeOptionViewModel(model.Channels[3]);

            Assert.False(new VelbebexConnectProbeOptionViewModel(model.Channels[0]).IsAvailable);
            Assert.True(vm.IsAvailable);
            Assert.Equal("Demo", vm.ProbeName);
            // Calibration stays disabled until the channel's mode is Manual, which the next line
            // sets.
            Assert.False(vm.CalibrateProbe.CanExecute(null));

            model.Channels[3].Mode = ChannelMode.Manual;
            vm.CalibrateProbe.Execute(null);

            Assert.True(model.Channels[3].IsZeroOffsetActive);
            Assert.Equal(0.02, model.Channels[3].ZeroOffsetVolts, 6);
        }

        [Fact]
        public void Auto_setup_sets_the_timebase_from_the_signal_and_default_setup_restores_it()
        {
            MainWindowRun.StartProgram();
            var session = VelbebexIoC.Default.Resolve<CaptureSession>();
            var model = VelbebexIoC.Default.Resolve<ChannelSettingsModel>();
            var trigger = VelbebexIoC.Default.Resolve<TriggerSettings>();
            try
            {
                // With the engine stopped, the only capture auto setup can see is the one from
                // CaptureOnce.
                session.Engine.Stop();
                if (session.Devices.Device == null)
                {
                    session.Devices.OpenFirst();
                }
                // A 1 kHz sine at 5 ms per division, so auto setup has to change the timebase to
                // reach the expected 500 µs.
                session.DemoSignals[0].WaveType = DemoWaveType.Sine;
                session.DemoSignals[0].Frequency = 1000;
                session.Timebase.TimePerDivision = 5e-3;
                session.Engine.CaptureOnce();

                model.AutoSetup();

                // Three periods of 1 ms take at least 300 µs per division: 500 µs.
                Assert.Equal(5e-4, session.Timebase.TimePerDivision, 9);

                // A non-zero threshold, so the reset by DefaultSetup can be seen.
                trigger.Threshold1 = 0.5;
                model.DefaultSetup();

                // Default setup restores 1 ms per division and a zero threshold.
                Assert.Equal(1e-3, session.Timebase.TimePerDivision, 9);
                Assert.Equal(0, trigger.Threshold1, 9);
            }
            finally
            {
                Bootstrap.ShutDown();
                // The engine is stopped and the device closed after the shutdown, so no capture
                // keeps running into the next test.
                session.Engine.Stop();
                session.Devices.Close();
            }
        }

        [Fact]
        public void A_file_whose_probe_is_no_longer_in_the_library_asks_which_probe_to_use()
        {
            MainWindowRun.StartProgram();
            var model = VelbebexIoC.Default.Resolve<ChannelSettingsModel>();
            var files = FilesModel.Instance;
            // A probe that scales by 7 in amperes, saved into the file and then taken out of the
            // library.
            var probe = new ProbeDefinition { Name = "Clamp 7", Unit = "A", Scaling = ProbeScaling.Gain(7) };
            ProbeMismatchDialogViewModel dialog = null;
            ChannelDialogs.Presenter = d => dialog = d as ProbeMismatchDialogViewModel;
            try
            {
                model.ProbeLibrary.AddOrUpdate(probe);
                model.Channels[0].Probe = probe;
                // The file is created while channel A uses the probe; the probe is then deleted
                // and the channel put back on the default probe, so applying the file finds its
                // probe missing.
                var file = files.CreateFile(null);
                model.ProbeLibrary.Delete(probe);
                model.Channels[0].Probe = model.ProbeLibrary.DefaultProbe;

                files.Apply(file, false);

                // Channel A's probe is reported Missing, while channel B's unchanged probe is a
                // Full match.
                var a = dialog.MismatchItemList.Single(i => i.Channel == "A");
                Assert.Equal(ProbeMatchItemState.Missing, a.State);
                Assert.Equal(ProbeMatchItemState.Full, dialog.MismatchItemList.Single(i => i.Channel == "B").State);

                // Running the dialog puts the file's probe back on channel A, so its range is in
                // amperes again.
                dialog.Run.Execute(null);

                Assert.Equal("Clamp 7", model.Channels[0].Probe.Name);
                Assert.Equal("A", model.Channels[0].CurrentRange.Unit);
            }
            finally
            {
                ChannelDialogs.Presenter = null;
                // Removes the library entry found by the probe's Id.
                model.ProbeLibrary.Delete(model.ProbeLibrary.Find(probe.Id));
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void A_probe_of_the_same_name_but_another_scaling_gets_the_mismatch_border_in_the_dialog()
        {
            MainWindowRun.StartProgram();
            var model = VelbebexIoC.Default.Resolve<ChannelSettingsModel>();
            var library = new ProbeDefinition { Name = "Clamp 7", Unit = "A", Scaling = ProbeScaling.Gain(7) };
            var window = new Gtk.Window("t");
            try
            {
                model.ProbeLibrary.AddOrUpdate(library);
                // Same name as the library probe but a gain of 10 instead of 7, so the item is
                // Incompatible.
                var expected = new ProbeDefinition { Name = "Clamp 7", Unit = "A", Scaling = ProbeScaling.Gain(10) };
                var item = new ProbeMismatchItemViewModel(model, model.Channels[0], expected, true);
                Assert.Equal(ProbeMatchItemState.Incompatible, item.State);
                window.Add((Gtk.Widget)VelbebexIoC.Default.Resolve<IViewLocator>().CreateView(typeof(ProbeMismatchItemViewModel), item));
                window.ShowAll();
                MainWindowRun.Pump();

                var found = MainWindowRun.Find(window, "FoundProbeButton");
                // The incompatible state puts a style class on the found-probe button, and the
                // style draws a one-pixel left border.
                Assert.True(found.StyleContext.HasClass("incompatible_button"));
                Assert.Equal(1, found.StyleContext.GetBorder(Gtk.StateFlags.Normal).Left);
            }
            finally
            {
                window.Destroy();
                model.ProbeLibrary.Delete(model.ProbeLibrary.Find(library.Id));
                Bootstrap.ShutDown();
            }
        }

        [Fact]
        public void Setup_by_channel_label_opens_its_list_and_a_picked_label_sets_up_the_first_channel_that_is_off()
        {
            var tools = MoreToolsModel.Instance;
            var file = tools.FavouritesFile;
            // A temporary favourites file, so setting a favourite leaves the program's own file
            // alone; the finally block deletes it and restores the path.
            tools.FavouritesFile = Path.Combine(Path.GetTempPath(), "garrario-favourites-" + Path.GetRandomFileName());
            ChannelSetupViewModel confirmation = null;
            ChannelDialogs.Presenter = d => confirmation = d as ChannelSetupViewModel;
            try
            {
                // Marking the tool as a favourite gives the main window the toolbar view that the
                // test clicks.
                tools.SetFavourite("SetupByChannelLabel", true);
                MainWindowRun.Run(window =>
                {
                    var model = VelbebexIoC.Default.Resolve<ChannelSettingsModel>();
                    MainWindowRun.Click(MainWindowRun.Find(window, "SetupByChannelLabelToolbarView"));

                    var list = (SetupByChannelLabelAutoCompleteListBoxView)MainWindowRun.Find(window, "SetupByChannelLabelAutoCompleteListBoxView");
                    // IsDrawable holds only for a visible, mapped widget, so the click opened the
                    // list.
                    Assert.True(list.IsDrawable);
                    var vm = (SetupByChannelLabelAutoCompleteListBoxViewModel)OptionsPanelService.Instance.CurrentViewModel;
                    vm.SelectedItem = vm.ItemSource.Single(i => i.Name == "Crank sensor");
                    // The channel is chosen before confirming: the first one that is off is the
                    // one the label should set up.
                    var channel = model.Channels.First(c => !c.IsEnabled);
                    // Presenter caught the confirmation dialog instead of showing it, and Yes
                    // accepts it.
                    confirmation.Yes.Execute(null);

                    Assert.True(channel.IsEnabled);
                    Assert.Equal("Crank sensor", channel.Label);
                });
            }
            finally
            {
                ChannelDialogs.Presenter = null;
                File.Delete(tools.FavouritesFile);
                tools.FavouritesFile = file;
            }
        }

        [Fact]
        public void A_deleted_digital_group_leaves_the_properties_sheet()
        {
            MainWindowRun.Run(window =>
            {
                var model = VelbebexIoC.Default.Resolve<ChannelSettingsModel>();
                // A new group shows its view once the main loop has run.
                var group = model.CreateDigitalGroup();
                MainWindowRun.Pump();
                Assert.True(MainWindowRun.Has(window, "DigitalGroupView"));

                // Deleting the group must also take its view off the properties sheet.
                new Velbebex.ViewModels.DigitalChannels.Groups.DigitalGroupDeleteViewModel(model, group).DeleteCommand.Execute(null);
                MainWindowRun.Pump();

                Assert.False(MainWindowRun.Has(window, "DigitalGroupView"));
            });
        }

        [Fact]
        public void A_flat_signal_has_no_period()
        {
            // 100 zero samples have no crossings, so no period is found.
            Assert.Null(ChannelSignalMonitor.Period(new float[100], 1e-6));
            // Runs of 50 low and 50 high samples give 100 samples a period; at 1 µs a sample that
            // is 100 µs, repeated 10 times over 1000 samples.
            var square = Enumerable.Range(0, 1000).Select(i => (i / 50) % 2 == 0 ? 0f : 1f).ToArray();
            Assert.Equal(100e-6, ChannelSignalMonitor.Period(square, 1e-6).Value, 9);
        }

        [Fact]
        public void A_typed_label_is_added_as_a_preset_and_a_deleted_preset_leaves_the_list()
        {
            var model = NewModel();
            // Two lists on channels A and B share the model's label presets.
            var a = new ChannelLabelsAutoCompleteListBoxViewModel(model, model.Channels[0]);
            var b = new ChannelLabelsAutoCompleteListBoxViewModel(model, model.Channels[1]);

            a.FilterString = "Rail pressure";
            // The typed text becomes a preset and is also set as channel A's label.
            a.AddListItemCommand.Execute(null);

            Assert.Equal("Rail pressure", model.Channels[0].Label);
            Assert.Contains(b.ItemSource, i => i.Name == "Rail pressure");
            // With nothing selected in list B, delete is disabled.
            Assert.False(b.DeleteListItemCommand.CanExecute(null));

            b.SelectedItem = b.ItemSource.Single(i => i.Name == "Rail pressure");
            b.DeleteListItemCommand.Execute(null);

            Assert.DoesNotContain("Rail pressure", model.LabelPresets);
            // Channel B's label ends up empty, because the preset selected for it is gone.
            Assert.Equal(string.Empty, model.Channels[1].Label);
        }
    }
}
