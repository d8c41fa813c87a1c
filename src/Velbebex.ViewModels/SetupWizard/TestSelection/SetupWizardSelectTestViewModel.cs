using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SetupWizard;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SetupWizard.TestSelection
{
    /// <summary>
    /// The guided test choice: the test, and once one is chosen the summary of how it sets up the
    /// channels, the timebase and the sample rate.
    /// </summary>
    public class SetupWizardSelectTestViewModel : ViewModelBase
    {
        private readonly TimebaseModel _timebase;

        public SetupWizardSelectTestViewModel(TimebaseModel timebase)
        {
            _timebase = timebase;
            SelectTestAutoCompleteVm = new SelectTestAutoCompleteListBoxViewModel();
            SelectTestAutoCompleteVm.TestChanged += OnTestChanged;
        }

        public SelectTestAutoCompleteListBoxViewModel SelectTestAutoCompleteVm { get; }

        public ObservableCollection<SetupWizardChannelSettingsViewModel> ChannelSettings { get; } =
            new ObservableCollection<SetupWizardChannelSettingsViewModel>();

        public SetupWizardPreset SelectedTest => SelectTestAutoCompleteVm.SelectedTest;

        public bool AreTestDetailsVisible => SelectedTest != null;

        public string Summary => SelectedTest == null
            ? string.Empty
            : string.Join("\n", new[] { SelectedTest.Name }.Concat(ChannelSettings.Select(c => c.Description)));

        public EngineeringNumber Timebase =>
            new EngineeringNumber(SelectedTest?.TimePerDivision ?? _timebase?.TimePerDivision ?? 1e-3, "s/div");

        public EngineeringNumber SampleRate => new EngineeringNumber(_timebase?.SampleRate ?? 0, "S/s");

        private void OnTestChanged(SetupWizardPreset test)
        {
            foreach (var settings in ChannelSettings) settings.Dispose();
            ChannelSettings.Clear();
            if (test != null) ChannelSettings.Add(new SetupWizardChannelSettingsViewModel("A", test));
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SelectTestAutoCompleteVm.TestChanged -= OnTestChanged;
                SelectTestAutoCompleteVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
