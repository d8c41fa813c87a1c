using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.Interfaces.Probes;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs.ProbeMismatch
{
    /// <summary>
    /// Shown when a loaded file expects probes that do not fully match the probes here. Run applies
    /// the chosen probes; Cancel keeps the channels' probes.
    /// </summary>
    public class ProbeMismatchDialogViewModel : ViewModelBase, ILightboxViewModel
    {
        private readonly ChannelSettingsModel _model;
        private bool _showOnlyForBncProbes;
        private bool _hasFinished;

        /// <param name="expected">Per channel index, the probe the file expects and whether the channel was on.</param>
        public ProbeMismatchDialogViewModel(ChannelSettingsModel model, IEnumerable<KeyValuePair<int, (ProbeDefinition Probe, bool Enabled)>> expected)
        {
            _model = model;
            foreach (var item in expected.Where(e => e.Key >= 0 && e.Key < model.Channels.Count))
            {
                MismatchItemList.Add(new ProbeMismatchItemViewModel(model, model.Channels[item.Key], item.Value.Probe, item.Value.Enabled));
            }

            Run = new RelayCommand(Apply);
            Cancel = new RelayCommand(() => HasFinished = true);
        }

        public ObservableCollection<ProbeMismatchItemViewModel> MismatchItemList { get; } = new ObservableCollection<ProbeMismatchItemViewModel>();

        /// <summary>Whether the dialog needs showing: some item does not fully match.</summary>
        public bool HasMismatch => MismatchItemList.Any(i => i.State != ProbeMatchItemState.Full
                                                             && (!_showOnlyForBncProbes || i.Expected?.HardwareGroup != HardwareGroup.Custom));

        /// <summary>Only ask about probes plugged into BNC inputs (not software/custom probes).</summary>
        public bool ShowOnlyForBncProbes
        {
            get => _showOnlyForBncProbes;
            set => SetProperty(ref _showOnlyForBncProbes, value);
        }

        /// <summary>Force: put the chosen probes on the channels.</summary>
        public ICommand Run { get; }

        public ICommand Cancel { get; }

        public bool HasFinished
        {
            get => _hasFinished;
            private set
            {
                if (!SetProperty(ref _hasFinished, value) || !value) return;
                if (ReferenceEquals(LightboxModel.Instance.Current, this)) LightboxModel.Instance.Close();
            }
        }

        private void Apply()
        {
            foreach (var item in MismatchItemList) item.Apply(_model.ProbeLibrary);
            HasFinished = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in MismatchItemList) item.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
