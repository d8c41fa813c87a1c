/*
 * Edits a DeepMeasureModel: three option child view models wrap the model, Name is edited here,
 * and ChannelName looks up the source in the MeasurementsModel's SourceNames. Whenever the model
 * raises Changed, whether from Delete, a valid rename or anywhere else, the title's ChannelName is
 * refreshed.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Commands;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.DeepMeasure;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>The DeepMeasure panel: name (validated), source, on/off, cycle decoding and between-rulers scope; Delete turns it off.</summary>
    public class DeepMeasureOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        private readonly DeepMeasureModel _model;
        private readonly MeasurementsModel _measurements;

        public DeepMeasureOptionsPanelViewModel(DeepMeasureModel model, MeasurementsModel measurements)
        {
            _model = model;
            _measurements = measurements;
            EnabledOptionViewModel = new DeepMeasureEnabledOptionViewModel(model);
            CycleDecoderInputViewModel = new CycleDecoderInputViewModel(model);
            BetweenTimeRulersOptionViewModel = new BetweenTimeRulersOptionViewModel(model);
            // Delete does not remove the model. It turns the model off, empties its cycles,
            // announces the change, and then calls Invalidate.
            Delete = new RelayCommand(() =>
            {
                _model.Enabled = false;
                _model.Cycles.Clear();
                _model.RaiseChanged();
                Invalidate();
            });
            _model.Changed += OnChanged;
        }

        public string Name
        {
            get => _model.Name;
            set
            {
                // Setting the same name raises no notification at all.
                if (value == _model.Name) return;
                _model.Name = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsNameValid));
                // An invalid name is still written to the model and shown. Changed is raised only
                // for valid names, so listeners to the model hear only about acceptable names.
                if (IsNameValid) _model.RaiseChanged();
            }
        }

        /// <summary>
        /// Examples: "Vrms" passes, while a blank name, a 33-character name or a name holding a tab
        /// or newline fails.
        /// </summary>
        public bool IsNameValid => !string.IsNullOrWhiteSpace(_model.Name) && _model.Name.Length <= 32 && !_model.Name.Any(char.IsControl);

        /// <summary>The source channel's name, shown in the title.</summary>
        public string ChannelName
        {
            get
            {
                int i = _model.SourceIndex;
                // An index outside SourceNames, such as -1, gives an empty title instead of
                // throwing.
                return i >= 0 && i < _measurements.SourceNames.Count ? _measurements.SourceNames[i] : string.Empty;
            }
        }

        public DeepMeasureEnabledOptionViewModel EnabledOptionViewModel { get; }
        public CycleDecoderInputViewModel CycleDecoderInputViewModel { get; }
        public BetweenTimeRulersOptionViewModel BetweenTimeRulersOptionViewModel { get; }

        public ICommand Delete { get; }

        private void OnChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(ChannelName));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
