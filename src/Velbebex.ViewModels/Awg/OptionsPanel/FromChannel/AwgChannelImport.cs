/*
 * Reads one analog channel of the capture session's selected buffer and hands it to the editor
 * model, either whole or cut to the range between the time rulers. After an import it records how
 * many samples were taken and switches the model to FromChannel mode. Channel changes and imports
 * raise Changed, which the from-channel view models listen to. Every read goes through Samples(),
 * which returns null when there is no selected buffer or the channel index is out of range.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.Awg.OptionsPanel.FromChannel
{
    /// <summary>
    /// The "from channel" import: the chosen channel of the selected capture, imported whole or
    /// between the time rulers, resampled to the AWG length.
    /// </summary>
    public sealed class AwgChannelImport
    {
        private readonly AwgEditorModel _model;
        /// <summary>
        /// Defaults to 0, the first channel.
        /// </summary>
        private int _channel;

        public AwgChannelImport(AwgEditorModel model, CaptureSession session)
        {
            _model = model;
            Session = session;
        }

        public event EventHandler Changed;

        public CaptureSession Session { get; }

        public int Channel
        {
            get => _channel;
            set
            {
                // An equal value raises nothing, so selecting the current channel again is silent.
                if (_channel == value) return;
                _channel = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Falls back to an empty array when the session, device info or channel list is missing.
        /// </summary>
        public string[] ChannelNames => Session?.Devices.Info?.AnalogChannels?.ToArray() ?? new string[0];

        /// <summary>Samples of the chosen channel in the selected capture (0 when none).</summary>
        public int ChannelSamples
        {
            get
            {
                var s = Samples();
                return s?.Length ?? 0;
            }
        }

        public int ImportedSamples { get; private set; }

        /// <summary>
        /// True only after an import whose length differs from the current buffer length, for
        /// example 500 samples imported into a 1000-sample buffer.
        /// </summary>
        public bool DataResampled => ImportedSamples > 0 && ImportedSamples != _model.Samples.Count;

        public bool ImportWholeTrace()
        {
            var s = Samples();
            // An empty or missing channel leaves the model, ImportedSamples and Mode untouched.
            if (s == null || s.Length == 0) return false;
            _model.ImportFromChannel(s);
            Done(s.Length);
            return true;
        }

        /// <summary>Imports between the time rulers (times relative to the trigger); whole trace when the rulers are off.</summary>
        public bool ImportBetweenTimeRulers()
        {
            var buffer = Session?.Buffers.Selected;
            var s = Samples();
            if (buffer == null || s == null || s.Length == 0) return false;
            // The rulers are resolved only when a RulersModel is registered; without it, or with
            // the second ruler inactive, the whole trace is imported.
            var rulers = VelbebexIoC.Default.IsRegistered<RulersModel>() ? VelbebexIoC.Default.Resolve<RulersModel>().TimeRulers : null;
            if (rulers == null || !rulers.IsSecondActive) return ImportWholeTrace();
            // Ruler times are relative to the trigger, so dividing by the sample interval gives a
            // sample offset from TriggerIndex. For example, trigger 500, interval 1e-6 and rulers
            // -100e-6 and 200e-6 give a = 400 and b = 700, which is 300 samples.
            int a = (int)Math.Round(buffer.TriggerIndex + Math.Min(rulers.First, rulers.Second) / buffer.SampleInterval);
            int b = (int)Math.Round(buffer.TriggerIndex + Math.Max(rulers.First, rulers.Second) / buffer.SampleInterval);
            // a becomes a valid index, and b lies between a + 1 and the length, so the range
            // always holds at least one sample and b is exclusive.
            a = Math.Max(0, Math.Min(s.Length - 1, a));
            b = Math.Max(a + 1, Math.Min(s.Length, b));
            _model.ImportFromChannel(s, a, b);
            Done(b - a);
            return true;
        }

        private void Done(int count)
        {
            ImportedSamples = count;
            // Setting Mode makes the options panel show the from-channel panel after an import.
            _model.Mode = AwgInteractionMode.FromChannel;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private float[] Samples()
        {
            var buffer = Session?.Buffers.Selected;
            // The index is checked against the number of channel arrays in the buffer.
            if (buffer == null || _channel < 0 || _channel >= buffer.Samples.Length) return null;
            return buffer.Samples[_channel];
        }
    }
}
