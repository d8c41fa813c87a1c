using System;
using System.Linq;
using System.Threading;
using Velbebex.Common.Interfaces;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.Masks;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the masks, the failure limits and the actions, and wires them to the capture:
        /// every captured buffer is tested against the masks, a mask failure and a measurement
        /// limit breach raise their events, and the actions listening to an event run their
        /// callbacks (save, sound, external program, export, stop capture).
        /// </summary>
        static partial void RegisterMasksModels()
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<MasksModel>())
            {
                return;
            }

            BufferStore buffers = ioc.IsRegistered<BufferStore>() ? ioc.Resolve<BufferStore>() : null;
            Func<CaptureBuffer> latest = () => buffers?.Selected ?? buffers?.Latest;
            var masks = new MasksModel(latest);
            var limits = new FailureLimitsModel();
            var actions = new ActionsModel
            {
                LatestBufferSource = latest,
                SoundFactorySource = () => ioc.IsRegistered<ISoundFactory>() ? ioc.Resolve<ISoundFactory>() : null
            };
            ioc.RegisterInstance(masks);
            ioc.RegisterInstance(limits);
            ioc.RegisterInstance(actions);

            if (ioc.IsRegistered<ChannelSettingsModel>())
            {
                masks.AvailableChannels = ioc.Resolve<ChannelSettingsModel>().Channels.Select(c => c.Letter).ToList();
            }

            if (ioc.IsRegistered<CaptureEngine>())
            {
                CaptureEngine engine = ioc.Resolve<CaptureEngine>();
                // Stop() joins the capture thread, so it is called from another thread.
                actions.StopCapture = () => ThreadPool.QueueUserWorkItem(_ => engine.Stop());
                engine.BufferCaptured += (s, buffer) =>
                {
                    masks.TestBuffer(buffer);
                    actions.Raise(ActionEventType.BufferCaptured, null, buffer);
                };
            }

            // The enabled masks are drawn over the scope graph, except those hidden in that view.
            CaptureSession session = ioc.IsRegistered<CaptureSession>() ? ioc.Resolve<CaptureSession>() : null;
            session?.Renderer.Overlays.Add((cr, buffer, width, height, zoom) => MaskGraphRenderer.DrawOverlay(cr, buffer, width, height, zoom,
                masks.Masks.ToList().Where(m => masks.IsShownIn(GraphRenderer.CurrentView, m))));

            masks.MaskFailed += (s, e) => actions.Raise(ActionEventType.MaskFail, e.Mask.Name, e.Buffer as CaptureBuffer);
            limits.LimitBreached += (s, measurement) => actions.Raise(ActionEventType.MeasurementLimit, FailureLimitsModel.SourceName(measurement), null);

            // The measurements are registered after the masks, so each measurement is watched when
            // its failure limits are first edited (limits are only set there).
            if (ioc.IsRegistered<MeasurementsModel>())
            {
                limits.Watch(ioc.Resolve<MeasurementsModel>());
            }

            MeasurementEditViewModelBase.FailureLimitsFactory = measurement =>
            {
                limits.Watch(measurement);
                return new FailureLimitsViewModel(measurement);
            };

            // The masks tool opens the editor for a new mask; the editor is a lightbox.
            MasksViewModel editor = null;
            masks.EditorOpenChanged += (s, e) =>
            {
                if (masks.IsEditorOpen)
                {
                    editor?.Dispose();
                    editor = new MasksViewModel(masks);
                    LightboxModel.Instance.Open(editor);
                }
                else if (editor != null)
                {
                    if (ReferenceEquals(LightboxModel.Instance.Current, editor))
                    {
                        LightboxModel.Instance.Close();
                    }
                    editor.Dispose();
                    editor = null;
                }
            };
            // Each mask and action has a tile in the properties sheet; the masks viewport shows the results.
            if (ioc.IsRegistered<PropertiesSheetViewModel>())
            {
                ioc.RegisterInstance(new MasksSheetPopulator(masks, actions, ioc.Resolve<PropertiesSheetViewModel>(),
                    () => ioc.IsRegistered<UtilityViewportGridViewModel>() ? ioc.Resolve<UtilityViewportGridViewModel>() : null));
            }
            MoreToolsModel.Instance.RegisterOpenAction("Masks", () => masks.OpenEditor());

            // The actions tool creates a new action and opens its options panel.
            MoreToolsModel.Instance.RegisterOpenAction("Actions", () =>
            {
                ScopeAction action = actions.Create();
                OptionsPanelService.Instance.Show(new ActionOptionsPanelViewModel(action, actions));
            });

            // "Add limit failure action" in a measurement's settings: a new action on that measurement's limit event.
            MeasurementShortcutsSectionViewModel.AddFailureLimitActionRequested = measurement =>
            {
                limits.Watch(measurement);
                ScopeAction action = actions.Create();
                action.EventType = ActionEventType.MeasurementLimit;
                action.EventSources.Add(FailureLimitsModel.SourceName(measurement));
                OptionsPanelService.Instance.Show(new ActionOptionsPanelViewModel(action, actions));
            };
        }
    }
}
