/*
 * Shows a built-in or intelligent probe as a coloured image button, with its label and icon taken
 * from the view model. Clicks feed the view model's SelectProbe, and changes to its Selected value
 * set the button's IsSelected highlight.
 */
using Gtk;
using GarraRio.GTK.Controls.OptionPanelButton;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ChannelOptions.Probes;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;

namespace GarraRio.GTK.ChannelOptions.Probes
{
	public class BuiltInOrIntelligentProbeParentButtonView : ColouredImageLabelButton
	{
		private readonly BuiltInOrIntelligentProbeParentButtonViewModel _viewModel;

		public BuiltInOrIntelligentProbeParentButtonView(BuiltInOrIntelligentProbeParentButtonViewModel viewModel)
			: base(
				viewModel.LabelResourceId,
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
			// Invalidate runs after BindViewModel, so the Selected handler is already attached
			// when the view model refreshes.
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
