/*
 * Backs the details tab of the maths channel editor, reading and writing the name, colour and unit
 * directly on the model's Editing channel. The tab is valid when the name passes
 * IsChannelNameValid and the range view model is valid. Validate runs on name changes, on any
 * range property change and when the tab is selected. Unit changes refresh the range view model,
 * and the SI choice is held only in this view model.
 */
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.MathsChannels.ValidatingTabs
{
    /// <summary>
    /// The details tab of the maths channel editor: name (validated, unique), colour, unit (best
    /// guess or entered; with or without SI prefixes) and the range.
    /// </summary>
    public class MathsChannelDetailsViewModel : ValidatingTabViewModelBase
    {
        private readonly MathsModel _model;
        /// <summary>
        /// Starts true; only SetYesCommand and SetNoCommand change it, and nothing here writes it
        /// to the channel.
        /// </summary>
        private bool _isSIUnit = true;

        public MathsChannelDetailsViewModel(MathsModel model)
            : base("MathsChannels.TabDetails")
        {
            _model = model;
            MathsChannelRangeViewModel = new MathsChannelRangeViewModel(model);
            // Any range property change revalidates the tab, whichever property it was.
            MathsChannelRangeViewModel.PropertyChanged += (s, e) => Validate();
            ResetToBestGuessUnitCommand = new RelayCommand(() =>
            {
                if (_model.Editing == null) return;
                // Clearing the entered unit makes Units show the best guess again.
                _model.Editing.Unit = null;
                RaisePropertyChanged(nameof(Units));
                MathsChannelRangeViewModel.Refresh();
            });
            SetYesCommand = new RelayCommand(() => SetSI(true));
            SetNoCommand = new RelayCommand(() => SetSI(false));
        }

        public string ChannelName
        {
            get => _model.Editing?.Name ?? string.Empty;
            set
            {
                if (_model.Editing == null || value == _model.Editing.Name) return;
                _model.Editing.Name = value ?? string.Empty;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsChannelNameValid));
                Validate();
            }
        }

        public bool IsChannelNameValid
        {
            get
            {
                var name = ChannelName;
                // A name must be non-blank, at most 32 characters, free of control characters and
                // unused by other channels. The Editing channel and EditingOriginal are exempt, so
                // keeping the current name stays valid. The comparison is case-sensitive.
                return !string.IsNullOrWhiteSpace(name) && name.Length <= 32 && !name.Any(char.IsControl) &&
                       !_model.All.Any(c => c != _model.Editing && c != _model.EditingOriginal && c.Name == name);
            }
        }

        public Color Colour
        {
            // An unset or unparsable colour shows as orange; nothing is written back until a
            // colour is set.
            get => _model.Editing != null && Color.TryFromCss(_model.Editing.Colour, out var c) ? c : Color.Orange;
            set
            {
                if (_model.Editing == null) return;
                _model.Editing.Colour = value.ToHex();
                RaisePropertyChanged();
            }
        }

        /// <summary>The unit as entered, or the best guess from the formula.</summary>
        public string Units
        {
            get => _model.Editing?.EffectiveUnit(_model.ChannelUnit) ?? string.Empty;
            set
            {
                // Compared with the effective unit, so typing the guessed unit changes nothing and
                // doesn't fix it as an entered unit.
                if (_model.Editing == null || value == Units) return;
                // An empty entry is stored as null, which returns the unit to the best guess.
                _model.Editing.Unit = string.IsNullOrEmpty(value) ? null : value;
                RaisePropertyChanged();
                MathsChannelRangeViewModel.Refresh();
            }
        }

        /// <summary>Whether values show with SI prefixes (k, m, µ) on the unit.</summary>
        public bool IsSIUnit => _isSIUnit;
        public bool IsNotSIUnit => !_isSIUnit;

        public MathsChannelRangeViewModel MathsChannelRangeViewModel { get; }

        public ICommand ResetToBestGuessUnitCommand { get; }
        public ICommand SetYesCommand { get; }
        public ICommand SetNoCommand { get; }

        /// <summary>
        /// Stores the result in IsValid and returns it; because of the short-circuit, the range is
        /// consulted only when the name is valid.
        /// </summary>
        public override bool Validate() => IsValid = IsChannelNameValid && MathsChannelRangeViewModel.IsValid;

        /// <summary>Shows the unit and range guessed from the formula entered on the first tab.</summary>
        public override void OnSelected()
        {
            // Refreshes the bindings, then the range, then validates, in that order, so a formula
            // changed on the first tab is reflected before checking.
            Invalidate();
            MathsChannelRangeViewModel.Refresh();
            Validate();
        }

        private void SetSI(bool value)
        {
            _isSIUnit = value;
            RaisePropertyChanged(nameof(IsSIUnit));
            RaisePropertyChanged(nameof(IsNotSIUnit));
        }
    }
}
