/*
 * One tile of the add-measurement panel. Its command adds the tile's measurement, by name, on the
 * model's currently selected source, and is enabled only while Available is true.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>One tile of the add-measurement panel: adds its measurement on the selected channel.</summary>
    public class MeasurementAddViewModel : ViewModelBase
    {
        private readonly MeasurementsModel _model;
        private bool _available = true;

        public MeasurementAddViewModel(MeasurementsModel model, MeasurementDefinition definition)
        {
            _model = model;
            Definition = definition;
            // The source index is read when the command runs, not when the tile is built, so later
            // selection changes are followed.
            AddMeasurementCommand = new RelayCommand(() => _model.Add(Definition.Name, _model.SelectedSourceIndex), () => Available);
        }

        public MeasurementDefinition Definition { get; }

        /// <summary>The measurement's name: the key Measurements.{Name} and its icon.</summary>
        public string Name => Definition.Name;

        public int MeasurementSortOrder => Definition.SortOrder;

        public bool IsBeta => false;

        public bool Available
        {
            get => _available;
            set
            {
                // CanExecuteChanged is raised only when the value actually changes, which
                // re-enables or disables bound buttons.
                if (SetProperty(ref _available, value)) ((RelayCommand)AddMeasurementCommand).RaiseCanExecuteChanged();
            }
        }

        public ICommand AddMeasurementCommand { get; }
    }
}
