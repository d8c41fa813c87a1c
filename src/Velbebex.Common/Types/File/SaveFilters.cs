namespace Velbebex.Common.Types.File
{
    /// <summary>
    /// The filter strings of the save dialogs: pairs of "name|patterns", patterns separated by ';'.
    /// The first pattern of the chosen pair gives the extension that the dialog appends.
    /// </summary>
    public static class SaveFilters
    {
        /// <summary>Any file.</summary>
        public const string Generic = "All files (*.*)|*.*";

        /// <summary>Measurement log files.</summary>
        public const string MeasurementLog = "CSV files (*.csv)|*.csv";

        /// <summary>The log of a compatibility test suite run.</summary>
        public const string CompatibilityTestSuite = "XML files (*.xml)|*.xml|Text files (*.txt)|*.txt";

        /// <summary>The formats a waveform can be written to.</summary>
        public const string WaveWriteFilters =
            "GarraRio data files (*.grdata)|*.grdata|CSV files (*.csv)|*.csv|Text files (*.txt)|*.txt|MATLAB files (*.mat)|*.mat|PNG images (*.png)|*.png";

        /// <summary>Mask files.</summary>
        public const string Masks = "Mask files (*.mask)|*.mask";

        /// <summary>Reference waveform files.</summary>
        public const string ReferenceWaveforms = "Reference waveforms (*.refwave)|*.refwave";

        /// <summary>Serial decoding templates.</summary>
        public const string SerialDecodingTemplates = "Serial decoding templates (*.tpl)|*.tpl";
    }
}
