using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs
{
    /// <summary>
    /// The custom probe editor (a tabbed lightbox): Details, Scaling, Ranges, Options. Next and Finish
    /// are allowed only while the shown tab is valid; Finish saves the probe to the library and puts it
    /// on the channel.
    /// </summary>
    public class CustomProbeEditorViewModel : ViewModelBase
    {
        private readonly ProbeLibrary _library;
        private readonly ChannelSettings _channel;
        private int _selectedTabIndex;
        private bool _hasFinished;

        public CustomProbeEditorViewModel(ChannelSettingsModel model, ProbeLibrary library, ChannelSettings channel, ProbeDefinition source)
        {
            _library = library;
            _channel = channel;
            Draft = new CustomProbeDraft(model, source);
            Details = new ProbeDetailsViewModel(Draft);
            Scaling = new ProbeScalingViewModel(Draft);
            Ranges = new ProbeRangesViewModel(Draft);
            Options = new ProbeOptionsViewModel(Draft);
            Tabs = new ViewModelBase[] { Details, Scaling, Ranges, Options };
            foreach (var tab in Tabs) tab.PropertyChanged += OnTabChanged;

            NextCommand = new RelayCommand(() => SelectedTabIndex++, () => IsSelectedTabValid && !IsLastTab);
            BackCommand = new RelayCommand(() => SelectedTabIndex--, () => SelectedTabIndex > 0);
            FinishCommand = new RelayCommand(Finish, CanFinish);
            CancelCommand = new RelayCommand(() => HasFinished = true);
        }

        public CustomProbeDraft Draft { get; }

        public ProbeDetailsViewModel Details { get; }

        public ProbeScalingViewModel Scaling { get; }

        public ProbeRangesViewModel Ranges { get; }

        public ProbeOptionsViewModel Options { get; }

        public IReadOnlyList<ViewModelBase> Tabs { get; }

        public string TitleResourceString => Draft.Source == null ? "Probes.AddProbe" : "Probes.EditProbe";

        public int GtkMinWidth => 450;

        public int GtkMinHeight => 442;

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                var v = System.Math.Max(0, System.Math.Min(Tabs.Count - 1, value));
                if (!SetProperty(ref _selectedTabIndex, v)) return;
                RaisePropertiesChanged(nameof(IsLastTab), nameof(IsSelectedTabValid));
                RaiseCommands();
            }
        }

        public bool IsLastTab => _selectedTabIndex == Tabs.Count - 1;

        public bool IsSelectedTabValid => IsTabValid(Tabs[_selectedTabIndex]);

        public ICommand NextCommand { get; }

        public ICommand BackCommand { get; }

        public ICommand FinishCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>True once the editor should close.</summary>
        public bool HasFinished
        {
            get => _hasFinished;
            private set => SetProperty(ref _hasFinished, value);
        }

        /// <summary>The probe saved by Finish.</summary>
        public ProbeDefinition Result { get; private set; }

        private static bool IsTabValid(ViewModelBase tab)
        {
            switch (tab)
            {
                case ProbeDetailsViewModel d: return d.IsValid;
                case ProbeScalingViewModel s: return s.IsValid;
                case ProbeRangesViewModel r: return r.IsValid;
                case ProbeOptionsViewModel o: return o.IsValid;
                default: return true;
            }
        }

        private bool CanFinish()
        {
            foreach (var tab in Tabs)
            {
                if (!IsTabValid(tab)) return false;
            }

            return true;
        }

        private void Finish()
        {
            if (!CanFinish()) return;
            Result = Draft.ToProbe();
            _library.AddOrUpdate(Result);
            _channel.Probe = Result;
            HasFinished = true;
        }

        private void OnTabChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsValid") return;
            RaisePropertyChanged(nameof(IsSelectedTabValid));
            RaiseCommands();
        }

        private void RaiseCommands()
        {
            ((RelayCommand)NextCommand).RaiseCanExecuteChanged();
            ((RelayCommand)BackCommand).RaiseCanExecuteChanged();
            ((RelayCommand)FinishCommand).RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var tab in Tabs)
                {
                    tab.PropertyChanged -= OnTabChanged;
                    tab.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
