/*
 * Keeps the custom probe's unit in the shared draft and offers common units as pick items. Typing
 * and picking both go through Unit, which writes the draft and then refreshes every item.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details
{
    /// <summary>
    /// The unit of the custom probe: typed, or picked from the common units. A unit is valid when it
    /// is 1 to 10 characters with no spaces.
    /// </summary>
    public class ProbeDetailsUnitsViewModel : ViewModelBase
    {
        private static readonly string[] CommonUnits = { "V", "A", "bar", "Pa", "psi", "°C", "g", "Ω", "W", "Hz", "N·m", "rpm" };
        private readonly CustomProbeDraft _draft;

        public ProbeDetailsUnitsViewModel(CustomProbeDraft draft)
        {
            _draft = draft;
            UnitTypes = new ObservableCollection<UnitSourceItemViewModel>(
                CommonUnits.Select(u => new UnitSourceItemViewModel(u, () => _draft.Unit == u, () => Unit = u)));
        }

        public ObservableCollection<UnitSourceItemViewModel> UnitTypes { get; }

        public string Unit
        {
            get => _draft.Unit;
            set
            {
                if (_draft.Unit == value) return;
                _draft.Unit = value;
                RaisePropertiesChanged(nameof(Unit), nameof(IsUnitValid));
                // Each item compares its own text with the draft's unit, so a typed "V" also ticks
                // the V item.
                foreach (var item in UnitTypes) item.Refresh();
            }
        }

        public bool IsUnitValid => IsValidUnit(_draft.Unit);

        /// <summary>
        /// Invalid text is still stored in the draft. For example, "°C" passes, while "m s" and an
        /// 11-character unit fail, and control characters fail too.
        /// </summary>
        public static bool IsValidUnit(string unit) =>
            !string.IsNullOrEmpty(unit) && unit.Length <= 10 && !unit.Any(c => char.IsWhiteSpace(c) || char.IsControl(c));
    }
}
