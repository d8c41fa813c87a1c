/*
 * A fixed-size text button with a toggled state. The state is shown by a CSS class and provider
 * that are attached only while the button is toggled. Pressing depends on PanelKind: Secondary
 * switches it on, Tertiary flips it, Quaternary selects it exclusively within the shared group
 * list, and Primary does nothing. Any other kind throws. Buttons given the same list act as one
 * exclusive group, but this class never adds itself to that list.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;

namespace GarraRioViews;

internal class UnitSourceToggleButton : FixedTextButton
{
	private ThemeCssProvider cssProvider;

	private readonly CompositeDisposable disposables = new CompositeDisposable();

	private const string SelectedCss = "\r\n    @define-color unit_source_button_fg_selected {{ButtonSelectedForegroundColor}};\r\n    @define-color unit_source_button_bg_selected {{ButtonSelectedBackgroundColor}};\r\n    @define-color unit_source_button_border_selected {{ButtonNormalBorderColor}};\r\n\r\n    @define-color unit_source_button_fg_hover {{ButtonHoverForegroundColor}};\r\n    @define-color unit_source_button_bg_hover {{ButtonHoverBackgroundColor}};\r\n\r\n    @define-color unit_source_button_fg_pressed {{ButtonPressedForegroundColor}};\r\n    @define-color unit_source_button_bg_pressed {{ButtonPressedBackgroundColor}};\r\n\r\n    .toggleButtonSelected {\r\n      background-color: @unit_source_button_bg_selected;\r\n      color: @unit_source_button_fg_selected;\r\n      border-radius: {{$normalCornerRadius}};\r\n      border: 1px solid @unit_source_button_border_selected;\r\n    }\r\n\r\n    .toggleButtonSelected:hover {\r\n      background-color: @unit_source_button_bg_hover;\r\n      color: @unit_source_button_fg_hover;\r\n    }\r\n\r\n    .toggleButtonSelected:active {\r\n      background-color: @unit_source_button_bg_pressed;\r\n      color: @unit_source_button_fg_pressed;\r\n    }";

	private bool isToggled;

	private readonly int buttonWidth;

	private readonly int buttonHeight;

	private readonly PanelKind kind;

	/// <summary>
	/// Shared with the sibling buttons and possibly null, in which case SelectExclusively only
	/// toggles this button.
	/// </summary>
	private readonly List<UnitSourceToggleButton> group;

	public UnitSourceToggleButton(string text, int width, int height, PanelKind kind, List<UnitSourceToggleButton> group, bool toggled)
		: base(text, true, true)
	{
		this.buttonWidth = width;
		this.buttonHeight = height;
		this.kind = kind;
		this.group = group;
		// The provider must exist before any style update, because UpdateSelectedStyle adds and
		// removes it.
		this.InitializeAppearance();
		this.UpdateSelectedStyle();
		// The setter ignores unchanged values, so a false initial value leaves the fresh button
		// unstyled, and true applies the selected style.
		this.Toggled = toggled;
	}

	protected override void OnPressed()
	{
		base.OnPressed();
		switch (this.kind)
		{
		case PanelKind.Secondary:
			// Secondary buttons cannot be switched off by pressing.
			this.Toggled = true;
			break;
		case PanelKind.Tertiary:
			this.Toggled = !this.Toggled;
			break;
		case PanelKind.Quaternary:
			this.SelectExclusively();
			break;
		default:
			throw new ArgumentOutOfRangeException();
		case PanelKind.Primary:
			break;
		}
	}

	/// <summary>
	/// Untoggles every other member of the list and then toggles this one; buttons not in the list
	/// are unaffected.
	/// </summary>
	public void SelectExclusively()
	{
		if (this.group != null)
		{
			foreach (UnitSourceToggleButton item in this.group)
			{
				if (item != this)
				{
					item.Toggled = false;
				}
			}
		}
		this.Toggled = true;
	}

	private void InitializeAppearance()
	{
		this.ApplySize();
		this.CreateCssProvider();
	}

	private void ApplySize()
	{
		base.WidthRequest = this.buttonWidth;
		base.HeightRequest = this.buttonHeight;
	}

	private void CreateCssProvider()
	{
		// No substitution engine is passed here, unlike the grid provider in RowExpanderView.
		this.cssProvider = new ThemeCssProvider("\r\n    @define-color unit_source_button_fg_selected {{ButtonSelectedForegroundColor}};\r\n    @define-color unit_source_button_bg_selected {{ButtonSelectedBackgroundColor}};\r\n    @define-color unit_source_button_border_selected {{ButtonNormalBorderColor}};\r\n\r\n    @define-color unit_source_button_fg_hover {{ButtonHoverForegroundColor}};\r\n    @define-color unit_source_button_bg_hover {{ButtonHoverBackgroundColor}};\r\n\r\n    @define-color unit_source_button_fg_pressed {{ButtonPressedForegroundColor}};\r\n    @define-color unit_source_button_bg_pressed {{ButtonPressedBackgroundColor}};\r\n\r\n    .toggleButtonSelected {\r\n      background-color: @unit_source_button_bg_selected;\r\n      color: @unit_source_button_fg_selected;\r\n      border-radius: {{$normalCornerRadius}};\r\n      border: 1px solid @unit_source_button_border_selected;\r\n    }\r\n\r\n    .toggleButtonSelected:hover {\r\n      background-color: @unit_source_button_bg_hover;\r\n      color: @unit_source_button_fg_hover;\r\n    }\r\n\r\n    .toggleButtonSelected:active {\r\n      background-color: @unit_source_button_bg_pressed;\r\n      color: @unit_source_button_fg_pressed;\r\n    }", null);
		this.disposables.Add(this.cssProvider);
	}

	public bool Toggled
	{
		get
		{
			return this.isToggled;
		}
		set
		{
			if (this.isToggled != value)
			{
				this.isToggled = value;
				this.UpdateSelectedStyle();
			}
		}
	}

	/// <summary>
	/// The HasClass check keeps the provider from being attached twice; the provider and the class
	/// are always added and removed together. Priority 800 matches GTK's user level, which is above
	/// application providers.
	/// </summary>
	private void UpdateSelectedStyle()
	{
		if (this.isToggled)
		{
			if (!StyleContext.HasClass("toggleButtonSelected"))
			{
				StyleContext.AddProvider((IStyleProvider)this.cssProvider, 800u);
				StyleContext.AddClass("toggleButtonSelected");
			}
		}
		else if (StyleContext.HasClass("toggleButtonSelected"))
		{
			StyleContext.RemoveClass("toggleButtonSelected");
			StyleContext.RemoveProvider((IStyleProvider)this.cssProvider);
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Releases the CSS provider along with the button.
			this.disposables.Dispose();
		}
		base.Dispose(disposing);
	}
}
