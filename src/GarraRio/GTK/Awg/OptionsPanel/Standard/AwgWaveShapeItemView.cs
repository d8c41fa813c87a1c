/*
 * Shows one selectable wave-shape tile: an image button whose icon is chosen from the view model's
 * WaveShapeType. Pressing the button drives the view model's Select. When the view model reports
 * IsSelected, this sets the button's IsSelected and toggles the toggleButtonSelected CSS class.
 * The stylesheet is a template whose placeholders are filled by a substitution engine, and all the
 * pieces live in one dispose bag.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Awg.OptionsPanel.Standard;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Awg.OptionsPanel.Standard;

public class AwgWaveShapeItemView : Grid
{
	private readonly CompositeDisposable _disposeBag = new CompositeDisposable();

	/// <summary>
	/// Selected tiles use the selected colors, but hovering or pressing a selected tile switches
	/// back to the hover and pressed colors.
	/// </summary>
	private const string theme = "\r\n  @define-color fb_fg_normal {{ButtonNormalForegroundColor}};\r\n  @define-color fb_bg_normal {{ButtonNormalBackgroundColor}};\r\n  @define-color fb_border_normal {{ButtonNormalBorderColor}};\r\n  @define-color fb_fg_hover {{ButtonHoverForegroundColor}};\r\n  @define-color fb_bg_hover {{ButtonHoverBackgroundColor}};\r\n  @define-color fb_fg_pressed {{ButtonPressedForegroundColor}};\r\n  @define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};\r\n  @define-color fb_fg_selected {{ButtonSelectedForegroundColor}};\r\n  @define-color fb_bg_selected {{ButtonSelectedBackgroundColor}};\r\n\r\n  .icon_button,\r\n  .icon_button * {\r\n    border-radius: {{$normalCornerRadius}};\r\n    border-width: 1px;\r\n    border-style: solid;\r\n    font-size: {{$mediumFont}};\r\n    color: @fb_fg_normal;\r\n    background-color: @fb_bg_normal;\r\n    border-color: @fb_border_normal;\r\n  }\r\n\r\n  .icon_button:hover,\r\n  .icon_button:hover * {\r\n    color: @fb_fg_hover;\r\n    background-color: @fb_bg_hover;\r\n  }\r\n\r\n  .icon_button:active,\r\n  .icon_button:active * {\r\n    color: @fb_fg_pressed;\r\n    background-color: @fb_bg_pressed;\r\n  }\r\n\r\n  .icon_button:{{$disabled}},\r\n  .icon_button:{{$disabled}} * {\r\n  border-color: {{ButtonDisabledBorderColor}};\r\n  }\r\n\r\n  .toggleButtonSelected {\r\n    background-color: @fb_bg_selected;\r\n    color: @fb_fg_selected;\r\n  }\r\n\r\n  .toggleButtonSelected:hover {\r\n    background-color: @fb_bg_hover;\r\n    color: @fb_fg_hover;\r\n  }\r\n\r\n  .toggleButtonSelected:active {\r\n    background-color: @fb_bg_pressed;\r\n    color: @fb_fg_pressed;\r\n  }";

	private readonly AwgWaveShapeItemViewModel _viewModel;

	private ThemedImageButton _image;

	public AwgWaveShapeItemView(AwgWaveShapeItemViewModel vm)
	{
		_viewModel = vm;
		InitializeViews();
		BindViews();
		_viewModel.Invalidate();
	}

	private void InitializeViews()
	{
		// The icon resource name embeds the shape type's text form, so a type that prints as X
		// gives IconsImages.Awg_X_104x64.
		string iconName = $"IconsImages.Awg_{_viewModel.WaveShapeType}_104x64";
		_image = new ThemedImageButton(iconName, isInverted: false, 26, 16, Align.Center, Align.Center)
		{
			Halign = Align.Start,
			Hexpand = true,
			Vexpand = false
		};
		// Small vertical margins keep the icon clear of the button's border.
		_image.ContentGrid.MarginTop = 2;
		_image.ContentGrid.MarginBottom = 2;
		_disposeBag.Add(_image);
		VariableSubstitutionEngine variableSubstitutionEngine = new VariableSubstitutionEngine();
		// $disabled becomes insensitive under the mapping tied to GTK 3.18 and disabled under the
		// unversioned one, matching the state pseudo-class name that GTK 3.20 switched to.
		variableSubstitutionEngine.Define("disabled", new List<VariableMapping>
		{
			new VariableMapping(new GtkVersion(3u, 18u), "insensitive"),
			new VariableMapping(null, "disabled")
		});
		ThemeCssProvider themedCssProvider = new ThemeCssProvider(theme, variableSubstitutionEngine);
		_disposeBag.Add(themedCssProvider);
		// Only the icon_button class is added here; toggleButtonSelected is added and removed
		// later by the selection binding.
		themedCssProvider.ThemeWidget(_image, "icon_button");
		Attach(_image, 0, 0, 1, 1);
	}

	private void BindViews()
	{
		// The delegate runs with the view model's IsSelected value and keeps the button's
		// IsSelected property and its selected CSS class in step.
		_disposeBag.Add(_image.AttachMethodUp(_viewModel, () => _viewModel.IsSelected, delegate(bool selected)
		{
			// When the button has no style context, the whole update is skipped, including the
			// IsSelected assignment.
			if (!(_image.StyleContext == null))
			{
				_image.IsSelected = selected;
				if (selected)
				{
					_image.StyleContext.AddClass("toggleButtonSelected");
				}
				else
				{
					_image.StyleContext.RemoveClass("toggleButtonSelected");
				}
			}
		}));
		// Presses invoke the view model's Select; the selected look changes only when IsSelected
		// then comes back through the binding above.
		_disposeBag.Add(_image.AttachObserver(_viewModel.Select));
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			_disposeBag.Dispose();
		}
		base.Dispose(disposing);
	}
}
