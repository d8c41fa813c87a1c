/*
 * Reads and writes the range of the model's Editing channel. The getters show the effective range
 * and unit rather than the stored values, so an unset min or max still shows a number. Each setter
 * stores an explicit value and calls Refresh, which invalidates every property so both validity
 * flags are read again. Reset clears both stored ends.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.MathsChannels.ValidatingTabs
{
    /// <summary>
    /// The range of the maths channel being edited: min and max as entered, or the best guess from
    /// the formula; each is valid when min &lt; max.
    /// </summary>
    public class MathsChannelRangeViewModel : ViewModelBase
    {
        /// <summary>
        /// Bounds the calculator to plus or minus 1e12 in the channel's unit.
        /// </summary>
        private const double Limit = 1e12;
        private readonly MathsModel _model;

        public MathsChannelRangeViewModel(MathsModel model)
        {
            _model = model;
            ResetToBestGuessRangeCommand = new RelayCommand(() =>
            {
                // With no channel being edited, the command does nothing.
                if (_model.Editing == null) return;
                // Clearing both stored ends leaves the shown range to whatever EffectiveRange
                // returns when nothing has been entered.
                _model.Editing.RangeMin = null;
                _model.Editing.RangeMax = null;
                Refresh();
            });
        }

        /// <summary>
        /// With no edited channel both ends are NaN, so neither end is valid.
        /// </summary>
        private (double Min, double Max) Effective =>
            _model.Editing?.EffectiveRange(_model.ChannelRange) ?? (double.NaN, double.NaN);

        private string Unit => _model.Editing?.EffectiveUnit(_model.ChannelUnit) ?? string.Empty;

        public EngineeringNumber RangeMin
        {
            get => new EngineeringNumber(Effective.Min, Unit);
            set
            {
                // A null entry leaves the stored value as it was.
                if (value == null || _model.Editing == null) return;
                _model.Editing.RangeMin = value.Value;
                Refresh();
            }
        }

        public EngineeringNumber RangeMax
        {
            get => new EngineeringNumber(Effective.Max, Unit);
            set
            {
                if (value == null || _model.Editing == null) return;
                _model.Editing.RangeMax = value.Value;
                Refresh();
            }
        }

        /// <summary>The values the calculator accepts for min and max.</summary>
        public Range<EngineeringNumber> MathsChannelRange => new Range<EngineeringNumber>(new EngineeringNumber(-Limit, Unit), new EngineeringNumber(Limit, Unit));

        /// <summary>
        /// Min must not be NaN and must lie strictly below Max when Max is known. For example, min
        /// 5 with max NaN is valid, but min 5 with max 5 makes both ends invalid.
        /// </summary>
        public bool IsRangeMinValid => !double.IsNaN(Effective.Min) && (double.IsNaN(Effective.Max) || Effective.Min < Effective.Max);
        public bool IsRangeMaxValid => !double.IsNaN(Effective.Max) && (double.IsNaN(Effective.Min) || Effective.Min < Effective.Max);

        public bool IsValid => IsRangeMinValid && IsRangeMaxValid;

        public ICommand ResetToBestGuessRangeCommand { get; }

        /// <summary>Re-reads everything, after the formula or the edited channel changes.</summary>
        public void Refresh() => Invalidate();
    }
}
