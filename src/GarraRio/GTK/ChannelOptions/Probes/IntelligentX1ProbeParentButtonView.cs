/*
 * Shows an intelligent X1 probe as a coloured image button, with the icon taken from the view
 * model. Its label is the localized resource for the probe's hardware group. Clicks feed
 * SelectProbe, and changes to Selected set the button's IsSelected highlight.
 */
using Gtk;
using GarraRio.GTK.Controls.OptionPanelButton;
using Velbebex.Helpers.Probes;
using Velbebex.Interfaces.Probes;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ChannelOptions.Probes;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;

namespace GarraRio.GTK.ChannelOptions.Probes
{
	public class IntelligentX1ProbeParentButtonView : ColouredImageLabelButton
	{
		private readonly IntelligentX1ProbeParentButtonViewModel _viewModel;

		public IntelligentX1ProbeParentButtonView(IntelligentX1ProbeParentButtonViewModel viewModel)
			: base(
				HardwareGroupLocalizations.ToResourceString(viewModel.HardwareGroup),
				viewModel.IconResourceId,
				PositionType.Bottom,
				false,
				imageWidth: 54,
				imageHeight: 34,
				gridHorizontalAlign: Align.Center,
				gridVerticalAlign: Align.Center
			)
		{
			_viewModel = viewModel;
			BindViewModel();
			_viewModel.Invalidate();
		}

		private void BindViewModel()
		{
			Disposable.Add(ButtonExtensions.AttachObserver(this, _viewModel.SelectProbe));
			Disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.Selected, OnSelectedChanged));
		}

		private void OnSelectedChanged(bool selected) {
			IsSelected = selected;
		}
	}
}
