using System;
using System.ComponentModel;
using System.Globalization;
using System.Reactive.Subjects;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// The test result tile of a mask: name and channel, failures, passes, result, failure rate
    /// and the number of buffers tested; the delete button removes the mask.
    /// </summary>
    public class MaskLozengeViewModel : MasksModelViewModelBase
    {
        private static readonly uint[] Colours = { 0x1E5AFF, 0xE61E1E, 0x1EA01E, 0xD2B400 };
        private readonly Subject<IDisposable> _disposing = new Subject<IDisposable>();
        private ValueLozengeStyle _lozengeStyle = ValueLozengeStyle.Detailed;

        public MaskLozengeViewModel(Mask mask, MasksModel model = null) : base(model)
        {
            Mask = mask ?? throw new ArgumentNullException(nameof(mask));
            Mask.PropertyChanged += OnMaskPropertyChanged;
            DeleteCommand = new RelayCommand(() => Model.Remove(Mask));
        }

        public Mask Mask { get; }

        public ICommand DeleteCommand { get; }

        /// <summary>Fires once when the tile's view model is disposed.</summary>
        public IObservable<IDisposable> WhenDisposing => _disposing;

        public ValueLozengeStyle LozengeStyle
        {
            get => _lozengeStyle;
            set => SetProperty(ref _lozengeStyle, value);
        }

        public string MaskName => Mask.Name;

        public string ChannelName => Mask.ChannelName;

        public Color ChannelColor => ChannelColour(Mask.ChannelName);

        public int FailedBuffers => Mask.FailedBuffers;

        public int PassedBuffers => Mask.PassedBuffers;

        public int TotalBuffers => Mask.TotalBuffers;

        /// <summary>True while the last buffer passed (or none was tested yet).</summary>
        public bool Result => Mask.Result != MaskResult.Fail;

        /// <summary>The failure rate as text, e.g. "12.5 %".</summary>
        public string FailureRate => Mask.FailureRate.ToString("0.#", CultureInfo.CurrentCulture) + " %";

        /// <summary>The colour of a channel by its letter.</summary>
        public static Color ChannelColour(string channel)
        {
            int index = string.IsNullOrEmpty(channel) ? 0 : channel[0] - 'A';
            uint colour = Colours[index >= 0 && index < Colours.Length ? index : 0];
            return Color.FromArgb((int)((colour >> 16) & 0xFF), (int)((colour >> 8) & 0xFF), (int)(colour & 0xFF));
        }

        protected override void OnModelChanged(string propertyName)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Mask.PropertyChanged -= OnMaskPropertyChanged;
                _disposing.OnNext(this);
                _disposing.OnCompleted();
                _disposing.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnMaskPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                Invalidate();
            }
        }
    }
}
