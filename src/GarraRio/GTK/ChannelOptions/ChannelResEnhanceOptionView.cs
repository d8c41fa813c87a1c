/*
 * Shows the channel's resolution-enhancement setting: a localized title with a context help
 * button, above a plus/minus group that wraps a value label. The group's buttons call the view
 * model's Decrease and Increase. The group is enabled only while IsAvailable is true, and each
 * SelectedValue change rewrites the value label from its effective and enhanced bit counts. Label
 * styling comes from a theme CSS provider whose disabled selector is resolved per GTK version, and
 * everything gathered in _disposable is released when the widget is disposed.
 */
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.ViewModels.ChannelOptions;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System;
using System.Collections.Generic;
using Velbebex.Services.Converters;

namespace GarraRio.GTK.ChannelOptions
{
	public class ChannelResEnhanceOptionView : VBox
	{
		readonly ChannelResEnhanceOptionViewModel _vm;

		// Main Widgets
		private FixedSizedTextBox _label;
		private Label _value;

		ContextHelpButton _contextHelpButton;
		private UpDownGroup _upDownGroup;
		/// <summary>
		/// Holds the label, help button and theme provider created in Init, plus the bindings from
		/// AttachVM. Dispose releases them together.
		/// </summary>
		private readonly CompositeDisposable _disposable = new CompositeDisposable();

		public ChannelResEnhanceOptionView(ChannelResEnhanceOptionViewModel vm)
		{
			_vm = vm;
			// Init builds the widgets that AttachVM binds; Invalidate is called only after all
			// bindings exist.
			Init();
			AttachVM();
			_vm.Invalidate();
		}

		private void Init()
		{
			_label = new FixedSizedTextBox
				{
					Halign = Align.Start,
					Hexpand = false,
					Valign = Align.Fill,
					Vexpand = false,
					MaxWidth = 160,
					MinFontSize = FontSizeVariables.MediumFontSize,
					MaxFontSize = FontSizeVariables.MediumFontSize,
					Ellipsize = Pango.EllipsizeMode.None,
					CropText = true
				}.Call(_disposable.Add);

			_value = new Label();

			_contextHelpButton = new ContextHelpButton(_vm.ResEnhanceToolTipId, "IconsImages.General_InfoButton_alpha_40x40")
				.Call(_disposable.Add)
				.Call(x => x.UpdateMessageLabel(_vm.ResEnhanceToolTipId))
				.Call(x => x.UpdateHyperlink(_vm.ResEnhanceHyperlinkId));

			// The title row holds the label, then the help button packed with 8 pixels of padding,
			// then an empty box that does not expand.
			var leftClusterBox = new HBox()
				.Apply(x => x.PackStart(_label, false, false, 0))
				.Apply(x => x.PackStart(_contextHelpButton, false, false, 8))
				.Call(x => x.PackStart(new HBox(), false, false, 0));

			var valueHolder = new EventBox()
				.Apply(x => x.Add(_value));

			_upDownGroup = new PlusMinusGroup(valueHolder, _vm.Decrease, _vm.Increase,
				UpDownGroupDimensions.ButtonWidth, UpDownGroupDimensions.PlusMinusButtonPanelImageSize, false, true)
			{
				HeightRequest = 22,
				Halign = Align.Fill,
				Hexpand = true,
				MarginTop = 5
			};

			// This container fixes the plus/minus group at 128 pixels wide on the left. The
			// expanding empty HBox packed beside it takes up the remaining width.
			var valueContainer = new EventBox
			{
				WidthRequest = 128,
				Halign = Align.Start
			}.Call(x => x.Add(_upDownGroup));

			var upDownBox = new HBox()
				.Apply(x => x.PackStart(valueContainer, true, true, 0))
				.Call(x => x.PackStart(new HBox(), true, true, 0));

			// Add all to this widget
			this.PackStart(leftClusterBox, false, false, 0);
			this.PackStart(upDownBox, true, false, 0);

			ApplyTheme();
		}

		private void ApplyTheme()
		{
			var substitutions = new VariableSubstitutionEngine();
			// GTK names the disabled pseudo-class :insensitive before 3.20 and :disabled from 3.20
			// on. This mapping gives the Css's {{$disabled}} placeholder the first name for GTK
			// 3.18 and the second as a fallback with no version.
			substitutions.Define("disabled", new List<VariableMapping>
			{
				new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
				new VariableMapping(null, "disabled")
			});

			var themeCss = new ThemeCssProvider(Css, substitutions);
			themeCss.ThemeWidget(_label, new[] { "title_label_colour" }, false);
			themeCss.ThemeWidget(_value, new[] { "content_label_colour" }, false);
			_disposable.Add(themeCss);
		}

		private static string Css => @"
.title_label_colour {
  color: {{MainWindowForegroundColor}};
  font-size: {{$mediumFont}};
}

.content_label_colour {
  color: {{UpDownGroupContainerEnabledTitleColor}};
  font-size: {{$mediumFont}};
}

.content_label_colour:{{$disabled}} {
  color: {{UpDownGroupContainerDisabledForegroundColor}};
}
";

		private void AttachVM()
		{
			_disposable.Add(_label.Localize(() => _label.ContentText, "Toolbars.ChannelResEnhanceOptionLabel"));
			// GTK also makes the children of an insensitive widget insensitive. So when
			// IsAvailable is false, the value label inside the group takes the disabled colour
			// from content_label_colour.
			_disposable.Add(_upDownGroup.AttachPropertyUp(_vm, () => _upDownGroup.Sensitive, () => _vm.IsAvailable));
			_disposable.Add(_vm.AttachMethodUp(() => _vm.SelectedValue, UpdateResEnhanceLabel));
		}

		private void UpdateResEnhanceLabel(ChannelResolution resolution)
		{
			// The converter builds the shown text from both bit counts of the selected resolution,
			// and the label takes whatever string it returns.
			_value.Text = ChannelResEnhancementConverter.Convert(resolution.EffectiveBits, resolution.EnhancedBits);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _disposable?.Dispose();
			base.Dispose(disposing);
		}
	}
}
