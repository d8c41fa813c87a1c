/*
 * Builds one channel's probe chooser from the probe library by sorting probes into built-in,
 * custom and loaded groups and splitting each group's parent buttons into rows of three. Any
 * change to the library's probe collection rebuilds every row. Rows and buttons share the channel,
 * so the selection is simply the channel's probe; this class passes Probe through and re-raises it
 * when the channel changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Interfaces.Probes;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// The probe chooser: the probe library grouped (built-in, custom, loaded) into rows of parent
    /// buttons, with one selection, the channel's probe. Picking a probe rescales the ranges and units.
    /// </summary>
    public class ChannelProbeOptionViewModel : ChannelViewModelBase
    {
        private readonly ProbeLibrary _library;

        public ChannelProbeOptionViewModel(ProbeLibrary library, ChannelSettings channel)
            : base(channel)
        {
            _library = library;
            Rebuild();
            _library.Probes.CollectionChanged += OnLibraryChanged;
        }

        public ProbeDefinition Probe
        {
            get => Channel.Probe;
            set => Channel.Probe = value;
        }

        public ObservableCollection<ProbeGroupRowViewModel> ProbeGroupRowViewModels { get; } = new ObservableCollection<ProbeGroupRowViewModel>();

        private void OnLibraryChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        private void Rebuild()
        {
            var old = ProbeGroupRowViewModels.ToList();
            var rows = new List<ProbeGroupRowViewModel>();

            // Built-in probes give one parent button per hardware group, holding every probe of
            // that group; custom and loaded probes give one button each.
            var builtIn = _library.Probes.Where(p => p.Group == ProbeGroup.BuiltInProbes)
                .GroupBy(p => p.HardwareGroup)
                .Select(g => (ProbeParentButtonViewModelBase)new X1ProbeParentButtonViewModel(Channel, g.Key, g));
            rows.AddRange(Rows(ProbeGroup.BuiltInProbes, builtIn));

            var custom = _library.Probes.Where(p => p.Group == ProbeGroup.CustomProbes)
                .Select(p => (ProbeParentButtonViewModelBase)new CustomProbeParentButtonViewModel(Channel, p));
            rows.AddRange(Rows(ProbeGroup.CustomProbes, custom));

            var loaded = _library.Probes.Where(p => p.Group == ProbeGroup.LoadedProbe)
                .Select(p => (ProbeParentButtonViewModelBase)new BuiltInOrIntelligentProbeParentButtonViewModel(Channel, p));
            rows.AddRange(Rows(ProbeGroup.LoadedProbe, loaded));

            // The new rows are built in full before the collection is cleared, and the old rows
            // are disposed only after the new ones are in place.
            ProbeGroupRowViewModels.Clear();
            foreach (var row in rows) ProbeGroupRowViewModels.Add(row);
            foreach (var row in old) row.Dispose();
        }

        /// <summary>Splits the buttons into rows of three.</summary>
        private IEnumerable<ProbeGroupRowViewModel> Rows(ProbeGroup group, IEnumerable<ProbeParentButtonViewModelBase> buttons)
        {
            var list = buttons.ToList();
            // Seven buttons give rows of three, three and one; no buttons give no row.
            for (var i = 0; i < list.Count; i += 3)
            {
                // Each row receives its buttons and disposes them when the row itself is disposed.
                yield return new ProbeGroupRowViewModel(Channel, group, list.Skip(i).Take(3));
            }
        }

        protected override void OnChannelChanged(string propertyName)
        {
            if (propertyName == nameof(ChannelSettings.Probe)) RaisePropertyChanged(nameof(Probe));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _library.Probes.CollectionChanged -= OnLibraryChanged;
                // Disposing the rows also disposes their buttons and their child buttons.
                foreach (var row in ProbeGroupRowViewModels) row.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
