using System;
using System.Linq;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using GarraRio.GTK.Controls.OptionPanelButton;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Controls;

//	This class provides the found probe button used in the startup rapid controls screen and import wizard
//
public class FoundProbeButton : ColouredImageLabelButton
{
	private readonly Widget _contentWidget;
	private readonly FixedBox _fixedBox;
	private readonly ThemedSlider _slider;
	private ThemedPopover _popUp;
	private const string CustomCssStyle = @"
@define-color chb_border {{ContextHelpPopupBorderColor}};
@define-color base_bg {{OptionPanelBackgroundColor}};
@define-color disabled_fg {{MainWindowForegroundColor}};
@define-color mismatch_border_color {{ProbeMismatchButtonBorderColor}};

.buttonWithBorder {
  border: 1px solid @chb_border;
}

.buttonWithOutBorder {
  border: none;
}


.incompatible_button {
   border: 1px solid @mismatch_border_color;
}

.incompatible_button:{{$disabled}} {
  border: none;
}
";
	private bool _enabled = true;

	private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

	//
	//	Initialise the button and create the popup
	//
	public FoundProbeButton(string titleResourceId, string imageResourceId, ViewModelBase popupVm, string alternateTitleResourceId)
		: base(titleResourceId, imageResourceId, PositionType.Bottom, false, 108, 68, Align.Center, Align.Center, alternateTitleResourceId)
	{
		//	Get the view for our button
		_contentWidget = _viewLocator.CreateView(popupVm.GetType(), popupVm) as Widget;

		//	Create the window element that contains the button
		if (_contentWidget is not null)
		{
			// Fill alignment with no margin lets the content take the whole viewport width set by
			// the fixed box.
			_contentWidget.Valign = Align.Fill;
			_contentWidget.Halign = Align.Fill;
			_contentWidget.Hexpand = true;
			_contentWidget.Margin = 0;

			//	Resizing occurs when the content of the popup changes its height (changes of its width are prohibited)
			_contentWidget.SizeAllocated += OnContentWidgetResize;

			//	Add the content widget to a scrolling window so that it can be scrolled when too big
			_slider = new ThemedSlider(true, false, false, null, null)
			{
				Halign = Align.Fill,
				Hexpand = true,
				Valign = Align.Fill,
				Vexpand = true
			};
			// The content goes into a viewport so that, once the height clamp is reached, the rest
			// can be scrolled.
			_slider.AddWithViewport(_contentWidget);

			//	Remove the viewport's depressed appearance on its content widget
			_slider.GetScrolledWindow.Child.Margin = 0;

			//	Put the scroll window into a box of a given height
			var newFixedBox = new FixedBox(false, true);
			newFixedBox.Add(_slider);
			_fixedBox = newFixedBox;
			_fixedBox.WidthRequest = 202; //This is the size of probes box
		}

		LoadCssStyleSheet();
		FontSize = (int)GarraRioViews.FontSizeVariables.DefaultFontSize;
	}

	//
	//	Due to the fact that popups cannot be sized based on the content, it gets resized here whenever the content changes its height
	//	It has to be done this way, because the content can expand over time while probes are retrieved from the computer
	//
	private void OnContentWidgetResize(object o, SizeAllocatedArgs args)
	{
		//	Arguably 315 is the size limit of the old GTK style panel height
		if (_contentWidget is Box box)
		{
			// Heights are summed only when the content is a Box; any other content leaves the
			// height at whatever was last set. The sum is clamped to 190..315, so 120 gives 190,
			// 250 gives 250 and 400 gives 315.
			var sumAllocatedHeight = box.Children.Sum(x => x.AllocatedHeight);
			var newSize = Math.Max(190, Math.Min(315, sumAllocatedHeight));
			_fixedBox.HeightRequest = newSize;
		}
	}

	private void LoadCssStyleSheet()
	{
		// The custom rules are appended after the default style, so where both match a widget with
		// equal weight, the custom rules win.
		var cssDataToUse = DefaultCssStyle + CustomCssStyle;

		//	Add the conditional variable replacements to the CSS parser
		var conditionalVariables = new VariableSubstitutionEngine();
		// The disabled placeholder maps to "insensitive" from GtkVersion 3.18 and to "disabled"
		// otherwise.
		conditionalVariables.Define(
			"disabled",
			[
				new VariableMapping(new GtkVersion(3, 18), "insensitive"),
				new VariableMapping(null, "disabled")
			]);

		//	Apply the style sheet to the button; the provider is released with the button
		var cssProvider = new GarraRioViews.ThemeCssProvider(cssDataToUse, conditionalVariables);
		cssProvider.ThemeWidget(this, new string[0], true);
		Disposable.Add(cssProvider);
	}

	protected override bool OnButtonReleaseEvent(Gdk.EventButton evnt)
	{
		if (_enabled)
		{
			// The popover is created once, on the first enabled release, and reused after that.
			// _fixedBox is its only child.
			if (_popUp == null)
			{
				_popUp = new ThemedPopover(this)
				{
					Position = PositionType.Bottom,
					Child = _fixedBox
				};
			}

			//	Whenever the popup appears, it has to be in smaller size than the maximum, so that it animates to the greatest content height
			_fixedBox.HeightRequest = 190;

			//	Popup and show
			_popUp.ShowAll();
		}

		return base.OnButtonReleaseEvent(evnt);
	}

	/// <summary>
	/// Hides the popup but keeps it for reuse. Returns false only when the popup has never been
	/// opened.
	/// </summary>
	public bool ClosePopup()
	{
		if (_popUp != null)
		{
			_popUp.Hide();
			return true;
		}

		return false;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (_popUp != null)
			{
				// The popup is hidden before it is disposed. The resize handler is unhooked before
				// the content is disposed, so it cannot fire on a freed widget.
				ClosePopup();
				_popUp.Dispose();
			}
			if (_contentWidget != null)
			{
				_contentWidget.SizeAllocated -= OnContentWidgetResize;
				_contentWidget.Dispose();
			}
			_fixedBox?.Dispose();
			_slider?.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// When disabled, releasing the button no longer opens the popup, and the border classes switch
	/// to the borderless style.
	/// </summary>
	public void SetCustomEnabledState(bool enabled)
	{
		_enabled = enabled;
		if (!enabled)
		{
			RemoveClass("ptib_button");
			RemoveClass("buttonWithBorder");
			AddClass("buttonWithOutBorder");
		}
		else
		{
			AddClass("ptib_button");
			AddClass("buttonWithBorder");
			RemoveClass("buttonWithOutBorder");
		}
	}

	/// <summary>
	/// These helpers check the current class list first, so repeated calls neither duplicate nor
	/// fail on a class.
	/// </summary>
	private void RemoveClass(string name)
	{
		if (StyleContext.ListClasses().Any(className => className == name))
		{
			StyleContext.RemoveClass(name);
		}
	}

	private void AddClass(string name)
	{
		if (StyleContext.ListClasses().All(className => className != name))
		{
			StyleContext.AddClass(name);
		}
	}
}
