using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>
    /// The decoders the user added, the one being edited in the wizard, and the decoding of the
    /// captured buffers into each decoder's table (again whenever the buffers change).
    /// </summary>
    public sealed class SerialDecodingModel
    {
        private readonly BufferStore _buffers;

        public SerialDecodingModel(BufferStore buffers = null)
        {
            _buffers = buffers;
            if (_buffers != null) _buffers.Changed += (s, e) => DecodeAll();
        }

        public ObservableCollection<SerialDecoderConfiguration> Decoders { get; } = new ObservableCollection<SerialDecoderConfiguration>();

        /// <summary>The configuration the wizard edits (a new one, or an existing decoder's).</summary>
        public SerialDecoderConfiguration Editing { get; private set; }

        public event EventHandler WizardRequested;

        public event EventHandler EditingChanged;

        /// <summary>
        /// Time rulers (device time, as the rulers model holds them; each buffer's trigger time is
        /// taken off) used when a decoder decodes between rulers; null when they are not both on.
        /// </summary>
        public Func<(double, double)?> TimeRulers { get; set; }

        public void StartNew(string protocol = "UART")
        {
            Editing = new SerialDecoderConfiguration(SerialDecoderConfiguration.Create(protocol), protocol + " " + (Decoders.Count + 1));
            EditingChanged?.Invoke(this, EventArgs.Empty);
            WizardRequested?.Invoke(this, EventArgs.Empty);
        }

        public void Edit(SerialDecoderConfiguration config)
        {
            Editing = config;
            EditingChanged?.Invoke(this, EventArgs.Empty);
            WizardRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Changes the protocol of the configuration being edited.</summary>
        public void SetEditingProtocol(string protocol)
        {
            if (Editing == null) StartNew(protocol);
            if (Editing.Decoder.Protocol == protocol) return;
            if (Editing.Name.StartsWith(Editing.Decoder.Protocol + " ")) Editing.Name = protocol + Editing.Name.Substring(Editing.Decoder.Protocol.Length);
            Editing.Decoder = SerialDecoderConfiguration.Create(protocol);
            EditingChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Adds the edited decoder (when new) and decodes it.</summary>
        public void FinishEditing()
        {
            if (Editing == null) return;
            if (!Decoders.Contains(Editing)) Decoders.Add(Editing);
            Decode(Editing);
        }

        public void Remove(SerialDecoderConfiguration config) => Decoders.Remove(config);

        public void DecodeAll()
        {
            foreach (var d in Decoders.ToList()) Decode(d);
        }

        public void Decode(SerialDecoderConfiguration config)
        {
            var buffers = new List<CaptureBuffer>();
            if (_buffers != null)
            {
                if (config.ShowAllBuffers) buffers.AddRange(_buffers.ToList());
                else if (_buffers.Selected != null) buffers.Add(_buffers.Selected);
            }

            var packets = new List<SerialPacket>();
            foreach (var buffer in buffers)
            {
                var decoded = config.Decoder.Decode(buffer.Samples, buffer.SampleInterval);
                var rulers = config.BetweenRulers ? TimeRulers?.Invoke() : null;
                double from = rulers.HasValue ? Math.Min(rulers.Value.Item1, rulers.Value.Item2) - buffer.TriggerTime : 0;
                double to = rulers.HasValue ? Math.Max(rulers.Value.Item1, rulers.Value.Item2) - buffer.TriggerTime : 0;
                foreach (var p in decoded)
                {
                    p.BufferNumber = buffer.Number;
                    double t = p.Start - buffer.TriggerIndex * buffer.SampleInterval;
                    if (rulers.HasValue && (t < from || t > to)) continue;
                    packets.Add(p);
                }
            }

            config.Table.SetPackets(config.Decoder.FieldNames, packets);
        }
    }
}
