/*
 * Exposes the trace thickness held in PreferencesModel, with plus and minus commands whose
 * can-execute checks keep it between MinLineThickness and MaxLineThickness. Every change, whether
 * from these commands or from elsewhere, comes back as a named Changed event. OnChanged then
 * refreshes the number and makes both commands re-check whether they can run.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>The thickness of the traces on the graph, 1 to 5 pixels, stepped by the plus and minus buttons.</summary>
    public class SettingsLineThicknessViewModel : ViewModelBase
    {
        private readonly PreferencesModel _preferences;
        private readonly RelayCommand _increase;
        private readonly RelayCommand _decrease;

        public SettingsLineThicknessViewModel(PreferencesModel preferences)
        {
            _preferences = preferences ?? PreferencesModel.Instance;
            // The can-execute checks read the current value each time. If MaxLineThickness were 5,
            // plus is disabled at 5, and one minus step to 4 enables it again.
            _increase = new RelayCommand(() => TraceLineThickness++, () => TraceLineThickness < PreferencesModel.MaxLineThickness);
            _decrease = new RelayCommand(() => TraceLineThickness--, () => TraceLineThickness > PreferencesModel.MinLineThickness);
            _preferences.Changed += OnChanged;
        }

        public int TraceLineThickness
        {
            get => _preferences.TraceLineThickness;
            // The setter hands any value to the model unchanged; here the range is enforced only
            // by the commands' can-execute checks.
            set => _preferences.TraceLineThickness = value;
        }

        public ICommand IncreaseThickness => _increase;

        public ICommand DecreaseThickness => _decrease;

        private void OnChanged(string name)
        {
            // Changes to other preferences are ignored.
            if (name != nameof(PreferencesModel.TraceLineThickness)) return;
            RaisePropertyChanged(nameof(TraceLineThickness));
            // Both commands' can-execute results depend on the value, so both must be queried
            // again after every change.
            _increase.RaiseCanExecuteChanged();
            _decrease.RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _preferences.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
