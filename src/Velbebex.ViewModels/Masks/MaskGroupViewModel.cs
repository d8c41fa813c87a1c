/*
 * Backs one row of the mask list for a single Mask: its name and channel colour, refreshed
 * whenever the mask raises PropertyChanged. ShowPanel creates a MaskOptionsPanelViewModel for the
 * mask on first use and toggles it through the shared options panel service. Disposal detaches
 * from the mask, closes the panel if it is the one showing, then disposes the panel.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.MVVM.Commands;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// A mask's entry in the list of masks: its name and channel colour; a click opens its
    /// options panel.
    /// </summary>
    public class MaskGroupViewModel : MasksModelViewModelBase
    {
        private MaskOptionsPanelViewModel _panel;

        public MaskGroupViewModel(Mask mask, MasksModel model = null) : base(model)
        {
            Mask = mask ?? throw new ArgumentNullException(nameof(mask));
            Mask.PropertyChanged += OnMaskPropertyChanged;
            ShowPanel = new RelayCommand(() =>
            {
                // A panel is built when there is none yet or the last one was disposed, so a click
                // after teardown still opens a working panel. Otherwise the same instance is
                // toggled, which lets a second click close it.
                if (_panel == null || _panel.IsDisposed)
                {
                    _panel = new MaskOptionsPanelViewModel(Mask, Model);
                }
                OptionsPanelService.Instance.Toggle(_panel);
            });
        }

        public Mask Mask { get; }

        public string MaskName => Mask.Name;

        /// <summary>
        /// The colour is looked up from the channel name on every read, so it follows a change of
        /// ChannelName once the row is invalidated.
        /// </summary>
        public Color ChannelColour => MaskLozengeViewModel.ChannelColour(Mask.ChannelName);

        public string IconResourceId => "IconsImages.Measurements_Masks_alpha_216x136";

        public ICommand ShowPanel { get; }

        protected override void OnModelChanged(string propertyName)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Mask.PropertyChanged -= OnMaskPropertyChanged;
                // The entry goes with its mask or action: its open panel closes before it is disposed.
                if (_panel != null && ReferenceEquals(OptionsPanelService.Instance.CurrentViewModel, _panel))
                {
                    OptionsPanelService.Instance.Close();
                }
                // The panel is disposed whether or not it was showing.
                _panel?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnMaskPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                // There is no property-name filter: any change on the mask refreshes the row,
                // which covers both Name and ChannelName.
                Invalidate();
            }
        }
    }
}
