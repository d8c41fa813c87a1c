/*
 * Shows a user-defined probe as a themed image button with a multi-line label built from the probe
 * name and an image chosen by its hardware group. Clicks feed SelectProbe, and changes to Selected
 * update the highlight and force a restyle and redraw.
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
	public class CustomProbeParentButtonView : ThemedImageEllipsisLabelButton
	{
		private readonly CustomProbeParentButtonViewModel _viewModel;

		public CustomProbeParentButtonView(CustomProbeParentButtonViewModel viewModel)
			: base(
				$"{{}}{viewModel.CustomProbeName}",
				HardwareGroupLocalizations.ToImageResourceString(viewModel.HardwareGroup),
				PositionType.Bottom,
				false,
				imageWidth: 54,imageHeight: 34,
				gridHorizontalAlign: Align.Center,
				gridVerticalAlign: Align.Center,
				multiLine: true
			)
		{
			_viewModel = viewModel;
			BindViewModel();
			_viewModel.Invalidate();
		}

		private void BindViewModel()
		{
			Disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.Selected, OnSelectedChanged));
			Disposable.Add(ButtonExtensions.AttachObserver(this, _viewModel.SelectProbe));
		}

		/// <summary>
		/// Besides setting IsSelected, this re-applies the current widget state through
		/// OnStateChanged and queues a redraw of the themed image. The image is then repainted for
		/// the new selection instead of waiting for some later draw.
		/// </summary>
		private void OnSelectedChanged(bool selected) {
			IsSelected = selected;
			OnStateChanged(State);
			ThemedImage.QueueDraw();
		}
	}
}
