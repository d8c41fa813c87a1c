using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.Interfaces.Probes;
using Velbebex.MVVM.Commands;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// Probe manager of the Probes tab: add a custom probe, edit the channel's custom probe, save a
    /// probe that came with a file to the library, delete the channel's custom probe. The library
    /// persists in the settings folder.
    /// </summary>
    public class ManageProbesViewModel : ChannelViewModelBase
    {
        private readonly ProbeLibrary _library;

        public ManageProbesViewModel(ProbeLibrary library, ChannelSettings channel)
            : base(channel)
        {
            _library = library;
            AddProbe = new RelayCommand(() => OpenEditor(null));
            EditProbeInLibrary = new RelayCommand(() => OpenEditor(Channel.Probe), () => EditVisible);
            SaveLoadedProbeToLibrary = new RelayCommand(SaveLoaded, () => SaveVisible);
            DeleteProbe = new RelayCommand(Delete, () => EditVisible);
        }

        public ICommand AddProbe { get; }

        public ICommand EditProbeInLibrary { get; }

        public ICommand SaveLoadedProbeToLibrary { get; }

        public ICommand DeleteProbe { get; }

        /// <summary>The channel's probe is a custom probe of the library (editable, deletable).</summary>
        public bool EditVisible => Channel.Probe != null && Channel.Probe.Group == ProbeGroup.CustomProbes;

        /// <summary>The channel's probe came with a loaded file and can be saved to the library.</summary>
        public bool SaveVisible => Channel.Probe != null && Channel.Probe.Group == ProbeGroup.LoadedProbe;

        /// <summary>The editor opened last (for tests and the dialog host).</summary>
        public CustomProbeEditorViewModel Editor { get; private set; }

        private void OpenEditor(ProbeDefinition source)
        {
            var model = VelbebexIoC.Default.Resolve<ChannelSettingsModel>();
            Editor = new CustomProbeEditorViewModel(model, _library, Channel, source);
            ChannelDialogs.Show(Editor);
        }

        private void SaveLoaded()
        {
            var copy = Channel.Probe.Clone();
            copy.Id = null;
            _library.AddOrUpdate(copy);
            Channel.Probe = copy;
        }

        private void Delete()
        {
            var probe = Channel.Probe;
            Channel.Probe = _library.DefaultProbe;
            _library.Delete(probe);
        }

        protected override void OnChannelChanged(string propertyName)
        {
            if (propertyName != nameof(ChannelSettings.Probe)) return;
            RaisePropertiesChanged(nameof(EditVisible), nameof(SaveVisible));
            ((RelayCommand)EditProbeInLibrary).RaiseCanExecuteChanged();
            ((RelayCommand)SaveLoadedProbeToLibrary).RaiseCanExecuteChanged();
            ((RelayCommand)DeleteProbe).RaiseCanExecuteChanged();
        }
    }
}
