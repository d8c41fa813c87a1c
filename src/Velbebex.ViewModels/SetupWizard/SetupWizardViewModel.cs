using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.SetupWizard;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.ViewModels.SetupWizard
{
    /// <summary>
    /// The setup wizard lightbox: a row per channel (on or off, preset) and the sample rate and
    /// timebase the choices give. Apply (OK) sets the channels and the timebase; Cancel leaves them.
    /// </summary>
    public class SetupWizardViewModel : LightboxViewModelBase
    {
        private readonly SetupWizardModel _model;

        public SetupWizardViewModel(ChannelSettingsModel channels, TimebaseModel timebase)
        {
            _model = new SetupWizardModel(channels, timebase);
            if (channels != null)
            {
                foreach (var channel in channels.Channels)
                    ChannelItems.Add(new SetupWizardItemViewModel(channel.Letter, channel.IsEnabled, channels));
            }
            else
            {
                foreach (var letter in new[] { "A", "B", "C", "D" })
                    ChannelItems.Add(new SetupWizardItemViewModel(letter, letter == "A"));
            }

            foreach (var item in ChannelItems) item.PropertyChanged += OnItemChanged;
        }

        public override string TitleResourceString => "SetupWizard.Title";

        public ObservableCollection<SetupWizardItemViewModel> ChannelItems { get; } = new ObservableCollection<SetupWizardItemViewModel>();

        /// <summary>The time per division the choices give (the timebase's now when no preset is chosen).</summary>
        public EngineeringNumber Timebase =>
            new EngineeringNumber(TimePerDivision, "s/div");

        /// <summary>The sample rate the timebase gives.</summary>
        public EngineeringNumber SampleRate => new EngineeringNumber(_model.Timebase?.SampleRateFor(TimePerDivision) ?? 0.0, "S/s");

        public bool IsAnyPresetVisible => ChannelItems.Any(i => i.IsPresetVisible);

        /// <summary>Whether Apply is possible: at least one channel is on.</summary>
        public bool ApplyEnabled => ChannelItems.Any(i => i.IsEnabled);

        private double TimePerDivision =>
            SetupWizardModel.TimePerDivisionFor(ChannelItems.Select(i => (i.IsEnabled, i.Preset)))
            ?? _model.Timebase?.TimePerDivision ?? 1e-3;

        protected override bool CanOk() => ApplyEnabled;

        protected override bool OnOk()
        {
            _model.Apply(ChannelItems.Select(i => (i.IsEnabled, i.Preset)).ToList());
            return true;
        }

        private void OnItemChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Timebase));
            RaisePropertyChanged(nameof(SampleRate));
            RaisePropertyChanged(nameof(IsAnyPresetVisible));
            RaisePropertyChanged(nameof(ApplyEnabled));
            RaiseCanOkChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in ChannelItems)
                {
                    item.PropertyChanged -= OnItemChanged;
                    item.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
