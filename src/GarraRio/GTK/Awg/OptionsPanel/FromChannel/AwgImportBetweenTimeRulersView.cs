/*
 * Provides a single themed button that triggers the view model's ImportBetweenTimeRulers through
 * an observer binding. The constructor builds the button, then themes it, then binds it, and calls
 * Invalidate on the view model last. ApplyTheme and BindViews both need the button to exist first.
 * The button, its CSS provider and the binding all live in one dispose bag.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Awg.OptionsPanel.FromChannel;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Awg.OptionsPanel.FromChannel;

public class AwgImportBetweenTimeRulersView : Grid
{
	/// <summary>
	/// Resolved once from the shared container and shared by every instance of this view.
	/// </summary>
	private static readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();

	private readonly CompositeDisposable _disposeBag = new CompositeDisposable();

	private readonly string _labelText = "SigGen.AwgImportBetweenTimeRulersButtonText";

	private readonly AwgImportBetweenTimeRulersViewModel _viewModel;

	private FixedButton _importBetweenTimeRulersButton;

	/// <summary>
	/// Stylesheet template for the icon_button class, with normal, hover, pressed and disabled
	/// colors. The double-brace placeholders are filled in by the substitution engine.
	/// </summary>
	private readonly string _theme = "\r\n@define-color fb_fg_normal {{ButtonNormalForegroundColor}};\r\n@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};\r\n@define-color fb_border_normal {{ButtonNormalBorderColor}};\r\n@define-color fb_fg_hover {{ButtonHoverForegroundColor}};\r\n@define-color fb_bg_hover {{ButtonHoverBackgroundColor}};\r\n@define-color fb_fg_pressed {{ButtonPressedForegroundColor}};\r\n@define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};\r\n\r\n.icon_button,\r\n.icon_button * {\r\n  border-radius: {{$normalCornerRadius}};\r\n  border-width: 1px;\r\n  border-style: solid;\r\n  font-size: {{$mediumFont}};\r\n  color: @fb_fg_normal;\r\n  background-color: @fb_bg_normal;\r\n  border-color: @fb_border_normal;\r\n}\r\n\r\n.icon_button:hover,\r\n.icon_button:hover * {\r\n  color: @fb_fg_hover;\r\n  background-color: @fb_bg_hover;\r\n}\r\n\r\n.icon_button:active,\r\n.icon_button:active * {\r\n  color: @fb_fg_pressed;\r\n  background-color: @fb_bg_pressed;\r\n}\r\n\r\n.icon_button:{{$disabled}},\r\n.icon_button:{{$disabled}} * {\r\n  border-color: {{ButtonDisabledBorderColor}};\r\n}";

	public AwgImportBetweenTimeRulersView(AwgImportBetweenTimeRulersViewModel vm)
	{
		_viewModel = vm;
		InitializeViews();
		ApplyTheme();
		BindViews();
		_viewModel.Invalidate();
	}

	private void InitializeViews()
	{
		// The caption is looked up once here rather than through a Localize binding. The button
		// requests 190 by 22 and is placed in row 1, column 0.
		_importBetweenTimeRulersButton = new FixedButton(_localizer.GetString(_labelText), keepWidth: true, keepHeight: true)
		{
			Halign = Align.Start,
			Hexpand = false,
			MarginTop = 5,
			WidthRequest = 190,
			HeightRequest = 22
		};
		_disposeBag.Add(_importBetweenTimeRulersButton);
		Attach(_importBetweenTimeRulersButton, 0, 1, 1, 1);
	}

	private void ApplyTheme()
	{
		VariableSubstitutionEngine variableSubstitutionEngine = new VariableSubstitutionEngine();
		// The $disabled placeholder gets two mappings: one tied to GTK 3.18 that gives
		// insensitive, and one with no version that gives disabled. GTK 3.20 renamed the
		// insensitive state pseudo-class to disabled.
		variableSubstitutionEngine.Define("disabled", new List<VariableMapping>
		{
			new VariableMapping(new GtkVersion(3u, 18u), "insensitive"),
			new VariableMapping(null, "disabled")
		});
		ThemeCssProvider themedCssProvider = new ThemeCssProvider(_theme, variableSubstitutionEngine);
		_disposeBag.Add(themedCssProvider);
		themedCssProvider.ThemeWidget(_importBetweenTimeRulersButton, "icon_button");
	}

	private void BindViews()
	{
		// Button presses reach the view model's ImportBetweenTimeRulers, and the returned
		// disposable detaches this link when the bag is disposed.
		_disposeBag.Add(_importBetweenTimeRulersButton.AttachObserver(_viewModel.ImportBetweenTimeRulers));
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Disposing the bag also disposes the button and the CSS provider that were added to
			// it.
			_disposeBag.Dispose();
		}
		base.Dispose(disposing);
	}
}
