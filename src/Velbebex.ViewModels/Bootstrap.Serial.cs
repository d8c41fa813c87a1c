using System;
using System.Linq;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.GarraRio.SerialDecoding.Helpers;
using Velbebex.Interfaces.Helpers;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Helpers;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.SerialDecoding;
using Velbebex.ViewModels.SerialDecoding.Wizard;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration;
using Velbebex.ViewModels.SerialDecoding.Wizard.Decoders;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the serial decoding model (decoders decode the capture buffers when they
        /// change), the wizard (a lightbox of the three pages) and the "SerialDecoding" tool's open
        /// action, which starts a new decoder in it; a tile and a decoded-table viewport per
        /// decoder; the packets drawn over the traces. Decoding between rulers reads the time
        /// rulers (and decodes again when they move); the actions' export-decoded-data callback
        /// uses the table's CSV export.
        /// </summary>
        static partial void RegisterSerialModels()
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<SerialDecodingModel>())
            {
                return;
            }

            var session = ioc.IsRegistered<CaptureSession>() ? ioc.Resolve<CaptureSession>() : null;
            var model = new SerialDecodingModel(session?.Buffers);
            ioc.RegisterInstance(model);

            // The decoded packets are drawn over the traces.
            session?.Renderer.Overlays.Add(new SerialDecodingGraphOverlay(model).Draw);
            // ... and drawn again when a decoder or its table changes, also while the capture is stopped.
            EventHandler redraw = (s, e) => session?.Renderer.RaiseOverlaysChanged();
            model.Decoders.CollectionChanged += (s, e) =>
            {
                foreach (SerialDecoderConfiguration decoder in e.NewItems ?? new SerialDecoderConfiguration[0]) decoder.Table.Changed += redraw;
                redraw(s, e);
            };

            if (ioc.IsRegistered<RulersModel>())
            {
                RulerPair timeRulers = ioc.Resolve<RulersModel>().TimeRulers;
                model.TimeRulers = () => timeRulers.IsSecondActive ? (timeRulers.First, timeRulers.Second) : ((double, double)?)null;
                timeRulers.Changed += (s, e) =>
                {
                    foreach (var decoder in model.Decoders.Where(d => d.BetweenRulers).ToList()) model.Decode(decoder);
                };
            }

            var exporter = new DecodedDataExporter(model);
            ioc.RegisterInstance<IDecodedDataExporter>(exporter);
            if (ioc.IsRegistered<ActionsModel>())
            {
                ActionsModel actions = ioc.Resolve<ActionsModel>();
                actions.DecodedDataExporter = exporter.Export;
                actions.AvailableDecoders = () => exporter.DecoderNames;
            }

            ioc.Register<SerialDecodingDecodersViewModel>();
            ioc.Register<SerialDecodingConfigurationViewModel>();
            ioc.Register<SerialDecodingDisplayViewModel>();
            // The wizard opens as a lightbox for a new decoder or to edit one; each decoder has a
            // tile in the properties sheet and a decoded-table viewport.
            model.WizardRequested += (s, e) => Lightboxes.Open(new SerialDecodingWizardViewModel(model));
            ioc.RegisterInstance(new SerialDecodingSheetPopulator(model,
                ioc.IsRegistered<PropertiesSheetViewModel>() ? ioc.Resolve<PropertiesSheetViewModel>() : null,
                () => ioc.IsRegistered<UtilityViewportGridViewModel>() ? ioc.Resolve<UtilityViewportGridViewModel>() : null));

            MoreToolsModel.Instance.RegisterOpenAction("SerialDecoding", () => model.StartNew());
        }
    }
}
