/*
 * Binds DeepMeasure's on/off switch. Enable and Disable write the shared model's Enabled flag and
 * call RaiseChanged so model listeners react; DeepMeasureSheetPopulator, for example, adds or
 * removes the tile and the table. The view model then refreshes both bound properties.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.DeepMeasure
{
    /// <summary>DeepMeasure on or off.</summary>
    public class DeepMeasureEnabledOptionViewModel : ViewModelBase
    {
        private readonly DeepMeasureModel _model;

        public DeepMeasureEnabledOptionViewModel(DeepMeasureModel model)
        {
            _model = model;
            Enable = new RelayCommand(() => Set(true));
            Disable = new RelayCommand(() => Set(false));
        }

        public bool Enabled => _model.Enabled;
        public bool Disabled => !_model.Enabled;

        public ICommand Enable { get; }
        public ICommand Disable { get; }

        private void Set(bool value)
        {
            _model.Enabled = value;
            _model.RaiseChanged();
            // Both are raised because each is derived from the same flag.
            RaisePropertyChanged(nameof(Enabled));
            RaisePropertyChanged(nameof(Disabled));
        }
    }
}
