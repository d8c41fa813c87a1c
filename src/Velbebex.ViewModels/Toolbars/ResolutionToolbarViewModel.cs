/*
 * Backs the resolution toolbar item: its commands step the timebase's resolution by one in either
 * direction, and it maps the current bit count to a Definitions.Resolution value for display. It
 * listens to both timebase and device changes, because either can alter the current bits or
 * whether more than one resolution exists.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.DalDefinitions;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>The hardware resolution toolbar item: steps through the device's resolutions.</summary>
    public class ResolutionToolbarViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;

        public ResolutionToolbarViewModel(CaptureSession session)
        {
            _session = session;
            Previous = new RelayCommand(() => _session.Timebase.StepResolution(-1));
            Next = new RelayCommand(() => _session.Timebase.StepResolution(1));
            _session.Timebase.Changed += OnChanged;
            _session.Devices.DeviceChanged += OnChanged;
        }

        public ICommand Previous { get; }

        public ICommand Next { get; }

        /// <summary>The current resolution.</summary>
        public Definitions.Resolution Current => ToResolution(_session.Timebase.ResolutionBits);

        public int CurrentBits => _session.Timebase.ResolutionBits;

        /// <summary>
        /// The item is usable only when a device is attached and there are at least two resolutions
        /// to choose from.
        /// </summary>
        public bool IsAvailable => _session.Devices.Device != null && _session.Timebase.Resolutions.Count > 1;

        /// <summary>
        /// The resolution value for a bit count: the enum member whose name holds the number
        /// (e.g. 12 bits matches a name with "12"), else the member whose value is the number.
        /// </summary>
        public static Definitions.Resolution ToResolution(int bits)
        {
            // The enum values are read through Enum.GetValues on each call.
            var values = Enum.GetValues(typeof(Definitions.Resolution)).Cast<Definitions.Resolution>().ToArray();
            string digits = bits.ToString();
            foreach (var v in values)
            {
                string name = v.ToString();
                // Digits are gathered from anywhere in the name and joined, so a name with digits
                // in two places yields one combined number to compare.
                string number = new string(name.Where(char.IsDigit).ToArray());
                if (number == digits) return v;
            }

            // When no name matches, the numeric enum value is compared instead; if that also
            // fails, FirstOrDefault returns the enum's zero value.
            return values.FirstOrDefault(v => Convert.ToInt32(v) == bits);
        }

        private void OnChanged(object sender, EventArgs e)
        {
            UiThread.Run(() =>
            {
                if (IsDisposed) return;
                RaisePropertyChanged(nameof(Current));
                RaisePropertyChanged(nameof(CurrentBits));
                RaisePropertyChanged(nameof(IsAvailable));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _session.Timebase.Changed -= OnChanged;
                _session.Devices.DeviceChanged -= OnChanged;
            }

            base.Dispose(disposing);
        }
    }
}
