/*
 * Binds the DeepMeasure option that limits measuring to the samples between the time rulers. On
 * and Off write the model's flag, and a graph picker names whose rulers apply. Each change goes to
 * the shared DeepMeasureModel and is announced with RaiseChanged, so other listeners on the model
 * see it. The view model then raises its own property changes so the bound controls refresh.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.DeepMeasure
{
    /// <summary>Whether DeepMeasure uses only the samples between the time rulers, and of which view.</summary>
    public class BetweenTimeRulersOptionViewModel : ViewModelBase
    {
        private readonly DeepMeasureModel _model;

        public BetweenTimeRulersOptionViewModel(DeepMeasureModel model)
        {
            _model = model;
            // Gives the model a graph as soon as the option exists. This write raises no Changed
            // event.
            if (_model.RulersGraph == null) _model.RulersGraph = AvailableGraphs[0];
            On = new RelayCommand(() => Set(true));
            Off = new RelayCommand(() => Set(false));
        }

        public bool IsOn => _model.BetweenTimeRulers;
        public bool IsOff => !_model.BetweenTimeRulers;

        public ICommand On { get; }
        public ICommand Off { get; }

        public ObservableCollection<string> AvailableGraphs { get; } = new ObservableCollection<string> { "Scope 1" };

        public string SelectedGraph
        {
            get => _model.RulersGraph;
            set
            {
                // Null and repeated picks are ignored, so the model's Changed fires only on a real
                // change.
                if (value == null || value == _model.RulersGraph) return;
                _model.RulersGraph = value;
                _model.RaiseChanged();
                RaisePropertyChanged();
            }
        }

        /// <summary>The view choice shows when the option is on and there is more than one view.</summary>
        public bool IsSelectedBetweenRulersGraphVisible => IsOn && AvailableGraphs.Count > 1;

        private void Set(bool value)
        {
            _model.BetweenTimeRulers = value;
            _model.RaiseChanged();
            RaisePropertiesChanged(nameof(IsOn), nameof(IsOff), nameof(IsSelectedBetweenRulersGraphVisible));
        }
    }
}
