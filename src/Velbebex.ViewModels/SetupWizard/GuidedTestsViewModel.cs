/*
 * Runs a two-tab lightbox, test selection followed by warnings. This class links the two tabs by
 * listening to the test list's TestChanged event. Each new choice resets the warning tab to that
 * test's text, unchecked. On finish, the chosen test is applied through a SetupWizardModel built
 * over the channel and timebase models, but only if the warning tab is valid. The public
 * constructor builds the parts. The private one wires them, so the same tab instances go to the
 * base class and to the properties.
 */
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;
using Velbebex.GarraRio.Model.SetupWizard;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.SetupWizard.TestSelection;
using Velbebex.ViewModels.SetupWizard.Warnings;

namespace Velbebex.ViewModels.SetupWizard
{
    /// <summary>
    /// The guided tests: choose a test (its channel, timebase and sample-rate summary shows), confirm
    /// its warning if it has one, and Finish sets channel A and the timebase for it; Cancel leaves them.
    /// </summary>
    public class GuidedTestsViewModel : TabbedLightboxViewModel
    {
        private readonly SetupWizardModel _model;

        public GuidedTestsViewModel(ChannelSettingsModel channels, TimebaseModel timebase)
            : this(new SetupWizardModel(channels, timebase), new SetupWizardSelectTestViewModel(timebase), new SetupWizardWarningsViewModel())
        {
        }

        /// <summary>
        /// The base receives the resource id and the two tabs in display order.
        /// </summary>
        private GuidedTestsViewModel(SetupWizardModel model, SetupWizardSelectTestViewModel selectTest, SetupWizardWarningsViewModel warnings)
            : base("SetupWizard.Tests", selectTest, warnings)
        {
            _model = model;
            SelectTest = selectTest;
            Warnings = warnings;
            // This subscription is what keeps the warning tab in step with the selection. Dispose
            // removes it before the children are disposed.
            SelectTest.SelectTestAutoCompleteVm.TestChanged += OnTestChanged;
        }

        public SetupWizardSelectTestViewModel SelectTest { get; }

        public SetupWizardWarningsViewModel Warnings { get; }

        protected override void OnFinished()
        {
            var test = SelectTest.SelectedTest;
            // Nothing is applied without a test or while the warnings are not valid. Otherwise
            // Apply gets an array holding one pair of true and the chosen test.
            if (test != null && Warnings.IsValid) _model.Apply(new[] { (true, test) });
        }

        private void OnTestChanged(SetupWizardPreset test)
        {
            // Unchecking on every change makes the new test's warning need confirming again. A
            // null test, or a test without a warning, sets Warning to null.
            Warnings.IsChecked = false;
            Warnings.Warning = test?.Warning;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is detached before SelectTest is disposed, so the event no longer
                // reaches this object.
                SelectTest.SelectTestAutoCompleteVm.TestChanged -= OnTestChanged;
                SelectTest.Dispose();
                Warnings.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
