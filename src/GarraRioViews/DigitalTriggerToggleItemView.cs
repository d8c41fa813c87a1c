/*
 * Builds one digital trigger toggle row: a bordered box showing the channel name on the left and a
 * multi-state selector for the edge direction on the right. The channel label's text follows the
 * view model's ChannelName. Its maximum width is reset from each positive size allocation, so long
 * names are ellipsized in the middle. The CSS in Format styles the name box through the pin_name
 * class, with {{...}} placeholders passed to ThemeCssProvider.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using Gtk;
using Pango;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;

namespace GarraRioViews
{
	internal sealed class DigitalTriggerToggleItemView : Grid
	{
		private readonly DigitalTriggerToggleItemViewModel _viewModel;
		private FixedBox _pinNameLabelBox;
		private MultiStateListRow<DigitalTriggerToggleItemViewModel> _multiStateListRow;
		private FixedSizedTextBox _channelNameLabel;
		private const string Format = @"
@define-color fb_border_normal {{ButtonNormalBorderColor}};
@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fb_fg_normal {{ButtonNormalForegroundColor}};

.pin_name{
  border-width: 1px;
  border-style: solid;
  border-radius: {{$normalCornerRadius}};
  border-color: @fb_border_normal;
  background-color: @fb_bg_normal;
  color: @fb_fg_normal;
  font-size: {{$mediumFont}};
}";

		private readonly CompositeDisposable _disposables = new CompositeDisposable();

		public DigitalTriggerToggleItemView(DigitalTriggerToggleItemViewModel vm)
		{
			_viewModel = vm;
			InitView();
			SetThemes();
			MakeBindings();

			_viewModel.Invalidate();
		}

		private void InitView()
		{
			// With equal-width columns, the name box takes column 0 and the selector spans columns
			// 1 and 2, so the selector gets two thirds of the row width.
			ColumnHomogeneous = true;
			ColumnSpacing = 5;

			_pinNameLabelBox = new FixedBox(true, true)
			                   {
				                   Halign = Align.Fill
			                   };

			_channelNameLabel = new FixedSizedTextBox
			                    {
				                    Halign = Align.Fill,
				                    Valign = Align.Center,
				                    Hexpand = false,
				                    Xalign = 0f,
				                    Yalign = .5f,
				                    HeightRequest = 15,
				                    MarginLeft = 10,
				                    CropText = true,
				                    MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
				                    Ellipsize = EllipsizeMode.Middle
			                    };
			_disposables.Add(_channelNameLabel);

			_channelNameLabel.SizeAllocated += ChannelNameLabelBox_OnSizeAllocated;
			// Detaches the SizeAllocated handler when _disposables is disposed.
			_disposables.AddDisposeAction(ChannelNameLabelBox_OnSizeAllocatedDispose);
			
			var fixedchannelName = new FixedBox(true, true);
			fixedchannelName.Add(_channelNameLabel);
			_pinNameLabelBox.Add(fixedchannelName);

			Attach(_pinNameLabelBox, 0, 0, 1, 1);

			// The selector is bound to Direction with DirectionChoices as its options, and it
			// takes its icons from the given name pattern at height 16.
			_multiStateListRow = new MultiStateListRow<DigitalTriggerToggleItemViewModel>(_viewModel, model => model.Direction, model => model.DirectionChoices, "IconsImages.DigitalTrigger_{0}Edge_72x64", iconHeight: 16)
			                     {
				                     RowHeight = 22
			                     };
			_disposables.Add(_multiStateListRow);
			Attach(_multiStateListRow, 1, 0, 2, 1);
			ShowAll();
		}

		private void ChannelNameLabelBox_OnSizeAllocated(object o, SizeAllocatedArgs args)
		{
			// Zero-width allocations are ignored, so a passing empty allocation never shrinks
			// MaxWidth to 0.
			if (args.Allocation.Width > 0)
			{
				_channelNameLabel.MaxWidth = args.Allocation.Width;
			}
		}

		private void SetThemes()
		{
			var themer = new ThemeCssProvider(Format, null);
			_disposables.Add(themer);
			themer.ThemeWidget(_pinNameLabelBox, "pin_name");
		}

		private void MakeBindings()
		{
			// ContentText stays equal to ChannelName while the binding remains in _disposables.
			_disposables.Add(_channelNameLabel.AttachPropertyUp(_viewModel, () => _channelNameLabel.ContentText, () => _viewModel.ChannelName));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _disposables.Dispose();
			base.Dispose(disposing);
		}

		private void ChannelNameLabelBox_OnSizeAllocatedDispose()
		{
			_channelNameLabel.SizeAllocated -= ChannelNameLabelBox_OnSizeAllocated;
		}
	}
}
