/*
 * Shows the masks interaction-mode selector, which here is one toggle-style button for channel
 * mode. The button is attached to the view model's SelectChannelMode. ChannelModeSelected drives
 * the button's IsSelected flag and the toggleButtonSelected style class, so the view model holds
 * the selected state and the view only mirrors it. The button starts at its expanded width of 100
 * and switches to 40 when its label collapses. InitView must run before Style and Bind, which both
 * use buttonChannel. Everything created is released through a single CompositeDisposable.
 */
using Gtk;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.GTK.Binding;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Masks.Toolbar;

namespace GarraRio.GTK.Masks.Toolbar
{
	public class MasksInteractionModeView : Grid
	{
		/// <summary>
		/// The ViewModel bound to this view.
		/// </summary>
		private readonly MasksInteractionModeViewModel vm;
		private ThemedImageLabelButton? buttonChannel;
		private readonly CompositeDisposable disposable = new CompositeDisposable();
		private readonly int _iconWidth = 24;
		private readonly int _iconHeight = 16;
		private readonly int _collapsedWidth = 40;
		private readonly int _expandedWidth = 100;
		/// <summary>
		/// The same button stylesheet as the other toolbar buttons, plus toggleButtonSelected
		/// rules. A selected button gets its own colours at rest but falls back to the hover and
		/// pressed colours while hovered or pressed.
		/// </summary>
		private readonly string buttonStyle = """

		@define-color fb_fg_normal {{ButtonNormalForegroundColor}};
		@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};
		@define-color fb_border_normal {{ButtonNormalBorderColor}};
		@define-color fb_fg_hover {{ButtonHoverForegroundColor}};
		@define-color fb_bg_hover {{ButtonHoverBackgroundColor}};
		@define-color fb_fg_pressed {{ButtonPressedForegroundColor}};
		@define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};
		@define-color fb_fg_selected {{ButtonSelectedForegroundColor}};
		@define-color fb_bg_selected {{ButtonSelectedBackgroundColor}};

		.icon_button,
		.icon_button * {
		  border-radius: {{$normalCornerRadius}};
		  border-width: 1px;
		  border-style: solid;
		  font-size: {{$mediumFont}};
		  color: @fb_fg_normal;
		  background-color: @fb_bg_normal;
		  border-color: @fb_border_normal;
		}

		.icon_button:hover,
		.icon_button:hover * {
		  color: @fb_fg_hover;
		  background-color: @fb_bg_hover;
		}

		.icon_button:active,
		.icon_button:active * {
		  color: @fb_fg_pressed;
		  background-color: @fb_bg_pressed;
		}

		.icon_button:{{$disabled}},
		.icon_button:{{$disabled}} * {
		  border-color: {{ButtonDisabledBorderColor}};
		}

		.toggleButtonSelected {
		  background-color: @fb_bg_selected;
		  color: @fb_fg_selected;
		}

		.toggleButtonSelected:hover {
		  background-color: @fb_bg_hover;
		  color: @fb_fg_hover;
		}

		.toggleButtonSelected:active {
		  background-color: @fb_bg_pressed;
		  color: @fb_fg_pressed;
		}
		""";

		public MasksInteractionModeView(MasksInteractionModeViewModel vm)
		{
			this.vm = vm;

			this.InitView();
			this.Style();
			this.Bind();

			vm.Invalidate();
		}

		private void InitView()
		{
			buttonChannel = CreateButton("Masks.Toolbar.MasksInteractionMode.Channel", "IconsImages.Awg_FromChannel_104x64");
			// The only mode button is always shown.
			buttonChannel.Visible = true;
			Attach(buttonChannel, 0, 0, 1, 1);

			buttonChannel.LabelCollapseChanged += ButtonChannel_LabelCollapseChanged;
			disposable.Add(Disposable.Create(() =>
			{
				buttonChannel.LabelCollapseChanged -= ButtonChannel_LabelCollapseChanged;
			}));
			// Sets the starting width to the expanded 100 pixels, because CreateButton gives the
			// button no WidthRequest.
			ButtonChannel_LabelCollapseChanged(false);
		}

		private void ButtonChannel_LabelCollapseChanged(bool isCollapsed)
		{
			buttonChannel!.WidthRequest = isCollapsed ? _collapsedWidth : _expandedWidth;
		}

		/// <summary>
		/// Builds a right-icon, 24x16 button with the toolbar's fixed height and a left margin, and
		/// registers it for disposal, so callers need not add it to the composite themselves.
		/// </summary>
		private ThemedImageLabelButton CreateButton(string text, string imagePath)
		{
			ThemedImageLabelButton button = new ThemedImageLabelButton(text, imagePath, PositionType.Right, false, _iconWidth, _iconHeight, Align.Center, Align.Center, 5, 5, "mediumFont")
			{
				Rounded = true,
				HeightRequest = 22,
				Hexpand = false,
				MarginLeft = 5
			};
			
			disposable.Add(button);
			
			return button;
		}

		private void Style()
		{
			VariableSubstitutionEngine mapper = new VariableSubstitutionEngine();
			mapper.Define("disabled",
				new List<VariableMapping>()
				{
					new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
					new VariableMapping(null, "disabled")
				});

			ThemeCssProvider theme = new ThemeCssProvider(buttonStyle, mapper);
			disposable.Add(theme);
			// Only the icon_button class is applied here; SelectMode adds and removes
			// toggleButtonSelected later.
			theme.ThemeWidget(buttonChannel, "icon_button");
		}

		private void Bind()
		{
			disposable.Add(buttonChannel!.AttachObserver(vm.SelectChannelMode));
			
			// Whenever ChannelModeSelected changes, SelectMode updates the button to match.
			disposable.Add(buttonChannel!.AttachMethodUp<bool>(
				vm, 
				() => vm.ChannelModeSelected,
				value => SelectMode(buttonChannel!, value)
			));
		}

		/// <summary>
		/// Keeps IsSelected and the CSS class in step: true adds toggleButtonSelected and false
		/// removes it, so the selected colours show only while the view model reports the mode as
		/// selected.
		/// </summary>
		private void SelectMode(ThemedImageLabelButton button, bool isSelected)
		{
			button.IsSelected = isSelected;

			if (isSelected)
			{
				button.StyleContext.AddClass("toggleButtonSelected");
			}
			else
			{
				button.StyleContext.RemoveClass("toggleButtonSelected");
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				disposable.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
