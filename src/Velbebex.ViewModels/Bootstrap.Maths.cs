using System;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.GarraRio.Services;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the maths channels (with the library in the settings folder), the reference
        /// waveforms, persistence and waveform overlay models; each captured buffer computes the
        /// active maths channels and becomes the latest data of the reference sources; the maths and
        /// references panels open from their tools, persistence is set in the timebase panel.
        /// </summary>
        static partial void RegisterMathsModels()
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<MathsModel>())
            {
                return;
            }

            var maths = new MathsModel();
            var references = new ReferenceWaveformsModel();
            var persistence = new PersistenceModel();
            var overlay = new WaveformOverlayModel();
            ioc.RegisterInstance(maths);
            ioc.RegisterInstance(references);
            ioc.RegisterInstance(persistence);
            ioc.RegisterInstance(overlay);

            if (ioc.IsRegistered<ChannelSettingsModel>())
            {
                var channels = ioc.Resolve<ChannelSettingsModel>().Channels;
                maths.ChannelUnit = i => i >= 0 && i < channels.Count ? channels[i].Unit : "V";
                maths.ChannelRange = i =>
                {
                    var range = i >= 0 && i < channels.Count ? channels[i].CurrentRange : null;
                    return range == null ? (-5.0, 5.0) : (range.Min, range.Max);
                };
                references.SourceNames.Clear();
                foreach (var c in channels) references.SourceNames.Add(c.Letter);
            }

            // Maths channels, references, overlaid buffers and persistence are drawn over the traces.
            var session = ioc.IsRegistered<CaptureSession>() ? ioc.Resolve<CaptureSession>() : null;
            session?.Renderer.Overlays.Add(new MathsGraphOverlay(maths, references, persistence, overlay, session).Draw);
            // They are drawn again when they change, also while capture is stopped.
            EventHandler redraw = (s, e) => session?.Renderer.RaiseOverlaysChanged();
            references.Changed += redraw;
            overlay.Changed += redraw;
            // A deleted (or renamed) maths channel is no longer a reference source.
            var channelSources = references.SourceNames.ToList();
            maths.Changed += (s, e) =>
            {
                foreach (var name in references.SourceNames.Where(n => !channelSources.Contains(n) && maths.All.All(c => c.Name != n)).ToList()) references.RemoveSource(name);
                redraw(s, e);
            };

            if (ioc.IsRegistered<CaptureEngine>())
            {
                ioc.Resolve<CaptureEngine>().BufferCaptured += (s, buffer) =>
                {
                    var samples = buffer.Samples.Select(ch => ch?.Select(v => (double)v).ToArray()).ToList();
                    double dt = buffer.SampleInterval;
                    UiDispatcher.Run(() =>
                    {
                        for (int i = 0; i < samples.Count; i++)
                        {
                            if (samples[i] == null) continue;
                            string name = ((char)('A' + i)).ToString();
                            references.SetSource(name, samples[i], dt, maths.ChannelUnit(i), buffer.Channels[i].AxisBottom, buffer.Channels[i].AxisTop);
                        }

                        maths.ProcessCapture(samples, dt);
                        foreach (var c in maths.All.Where(c => c.Active && c.Samples.Length > 0))
                            references.SetSource(c.Name, c.Samples, dt, c.EffectiveUnit(maths.ChannelUnit));
                    });
                };
            }

            MathChannelCollectionsViewModel.OpenEditor = c =>
                LightboxModel.Instance.Open(new MathsChannelEditorViewModel(maths));

            if (ioc.IsRegistered<PropertiesSheetViewModel>())
            {
                ioc.RegisterInstance(new MathsSheetPopulator(maths, references, ioc.Resolve<PropertiesSheetViewModel>()));
            }

            var tools = MoreToolsModel.Instance;
            var panels = OptionsPanelService.Instance;
            tools.RegisterOpenAction("MathChannels", () => panels.Toggle(new MathLibraryOptionsPanelViewModel(maths)));
            tools.RegisterOpenAction("ReferenceWaveforms", () => panels.Toggle(new ReferenceWaveformOptionsPanelViewModel(references)));
            // Persistence is switched on and set in the timebase panel's Persistence tab (its preset Off or a preset).
        }
    }
}
