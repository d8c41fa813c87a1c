using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SetupWizard;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.SetupWizard.TestSelection
{
    /// <summary>
    /// The guided test choice: the test, and once one is chosen the summary of how it sets up the
    /// channels, the timebase and the sample rate. As the guided tests' first tab it is valid once a
    /// test is chosen.
    /// </summary>
    public class SetupWizardSelectTestViewModel : ValidatingTabViewModelBase
    {
        private readonly TimebaseModel _timebase;

        public SetupWizardSelectTestViewModel(TimebaseModel timebase)
            : base("SetupWizard.Tests")
        {
            _timebase = timebase;
            IsValid = false;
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

        /// <summary>The sample rate the test's timebase gives.</summary>
        public EngineeringNumber SampleRate =>
            new EngineeringNumber(_timebase?.SampleRateFor(SelectedTest?.TimePerDivision ?? _timebase.TimePerDivision) ?? 0, "S/s");

        private void OnTestChanged(SetupWizardPreset test)
        {
            foreach (var settings in ChannelSettings) settings.Dispose();
            ChannelSettings.Clear();
            if (test != null) ChannelSettings.Add(new SetupWizardChannelSettingsViewModel("A", test));
            IsValid = test != null;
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
