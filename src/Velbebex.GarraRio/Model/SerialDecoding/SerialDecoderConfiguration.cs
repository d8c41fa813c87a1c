using System;

namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>One decoder the user added: protocol decoder, name, display formats, table contents and its decoded table.</summary>
    public sealed class SerialDecoderConfiguration
    {
        private string _name;

        public SerialDecoderConfiguration(SerialDecoderBase decoder, string name)
        {
            Decoder = decoder;
            _name = name;
        }

        public event EventHandler Changed;

        public Guid Id { get; } = Guid.NewGuid();

        public SerialDecoderBase Decoder { get; set; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaiseChanged();
            }
        }

        public ByteDisplayType GraphFormat { get; set; } = ByteDisplayType.Hex;

        public ByteDisplayType TableFormat
        {
            get => Table.DisplayType;
            set => Table.DisplayType = value;
        }

        /// <summary>Decode every buffer (true) or only the selected one.</summary>
        public bool ShowAllBuffers { get; set; }

        /// <summary>Decode only between the time rulers.</summary>
        public bool BetweenRulers { get; set; }

        public DecodedTable Table { get; } = new DecodedTable();

        public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>The decoders the wizard offers.</summary>
        public static SerialDecoderBase Create(string protocol)
        {
            switch (protocol)
            {
                case "I2C": return new I2cDecoder();
                case "ParallelBus": return new ParallelBusDecoder();
                default: return new UartDecoder();
            }
        }

        public static readonly string[] Protocols = { "UART", "I2C", "ParallelBus" };
    }
}
