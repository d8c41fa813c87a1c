/*
 * Holds the editable fields of a custom probe for the editor tabs, filled from an existing probe
 * or, when the source is null, from defaults. UseTable chooses between table and linear scaling,
 * and both sets of values are kept while it is switched. Coupling and bandwidth limit are held on
 * a scratch channel rather than in fields. ToProbe builds a custom-group probe from the trimmed
 * values and keeps the source id only for a source that is not built in, so a copy of a built-in
 * probe gets a null id. Its short name is the first 12 characters, so "Current clamp 100A" becomes
 * "Current clam".
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Interfaces.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// The probe being written in the custom probe editor, shared by its tabs (details, scaling,
    /// ranges, options). <see cref="ToProbe"/> makes the finished probe.
    /// </summary>
    public class CustomProbeDraft : ViewModelBase
    {
        private string _name;
        private string _unit;
        private bool _useTable;
        private double _gradient = 1;
        private double _offset;
        private IReadOnlyList<ProbeTablePoint> _table = new ProbeTablePoint[0];
        private bool _autoRange;
        private double _lowCutoffFrequency;
        private string _softwareFilter = "None";

        public CustomProbeDraft(ChannelSettingsModel model, ProbeDefinition source)
        {
            Source = source;
            _name = source?.Name ?? "New probe";
            _unit = source?.Unit ?? "V";
            // A table source fills only the table, leaving gradient 1 and offset 0; a linear
            // source fills only gradient and offset, leaving the table empty.
            if (source?.Scaling is TableProbeScaling table)
            {
                _useTable = true;
                _table = table.Points;
            }
            else if (source?.Scaling is LinearProbeScaling linear)
            {
                _gradient = linear.Gradient;
                _offset = linear.Offset;
            }

            // Missing source values fall back to no auto range, a zero low cutoff and the filter
            // "None".
            _autoRange = source?.AutoRange ?? false;
            _lowCutoffFrequency = source?.LowCutoffFrequency ?? 0;
            _softwareFilter = source?.SoftwareFilter ?? "None";
            // The scratch channel starts from the model's device ranges and the library's default
            // probe; the probe's coupling is copied in only when the probe has one.
            OptionsChannel = new ChannelSettings(0, () => model.DeviceRanges, model.ProbeLibrary.DefaultProbe, 0);
            if (source?.Coupling != null) OptionsChannel.Coupling = source.Coupling.Value;
            OptionsChannel.BandwidthLimit = source?.BandwidthLimit ?? false;
        }

        /// <summary>The probe being edited, or null for a new probe.</summary>
        public ProbeDefinition Source { get; }

        /// <summary>A scratch channel whose coupling and bandwidth limit are the probe's options.</summary>
        public ChannelSettings OptionsChannel { get; }

        public string Name
        {
            get => _name;
            // Null becomes an empty string, so the trimming in ToProbe never meets null.
            set => SetProperty(ref _name, value ?? string.Empty);
        }

        public string Unit
        {
            get => _unit;
            set => SetProperty(ref _unit, value ?? string.Empty);
        }

        public bool UseTable
        {
            get => _useTable;
            set => SetProperty(ref _useTable, value);
        }

        public double Gradient
        {
            get => _gradient;
            set => SetProperty(ref _gradient, value);
        }

        public double Offset
        {
            get => _offset;
            set => SetProperty(ref _offset, value);
        }

        /// <summary>The complete rows of the scaling table, in volts and output units.</summary>
        public IReadOnlyList<ProbeTablePoint> Table
        {
            get => _table;
            // A null table is stored as an empty one.
            set => SetProperty(ref _table, value ?? new ProbeTablePoint[0]);
        }

        public bool AutoRange
        {
            get => _autoRange;
            set => SetProperty(ref _autoRange, value);
        }

        public double LowCutoffFrequency
        {
            get => _lowCutoffFrequency;
            set => SetProperty(ref _lowCutoffFrequency, value);
        }

        public string SoftwareFilter
        {
            get => _softwareFilter;
            set => SetProperty(ref _softwareFilter, value);
        }

        /// <summary>
        /// A new scaling object is built on every read, from whichever values UseTable selects at
        /// that moment.
        /// </summary>
        public ProbeScaling Scaling => _useTable ? new TableProbeScaling(_table) : (ProbeScaling)new LinearProbeScaling(_gradient, _offset);

        /// <summary>The finished probe (keeping the id of the probe edited).</summary>
        public ProbeDefinition ToProbe() => new ProbeDefinition
        {
            Id = Source != null && !Source.IsBuiltIn ? Source.Id : null,
            Name = _name.Trim(),
            ShortName = _name.Trim().Length > 12 ? _name.Trim().Substring(0, 12) : _name.Trim(),
            Unit = _unit.Trim(),
            Group = ProbeGroup.CustomProbes,
            HardwareGroup = HardwareGroup.Custom,
            Scaling = Scaling,
            AutoRange = _autoRange,
            LowCutoffFrequency = _lowCutoffFrequency,
            SoftwareFilter = _softwareFilter,
            Coupling = OptionsChannel.Coupling,
            BandwidthLimit = OptionsChannel.BandwidthLimit
        };
    }
}
