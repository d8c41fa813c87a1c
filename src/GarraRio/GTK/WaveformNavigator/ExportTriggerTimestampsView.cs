/*
 * Shows a single themed image-and-text button that runs the view model's DoExport command. The
 * constructor creates the button and styles it with a CSS template whose placeholders are filled
 * by a VariableSubstitutionEngine. It then binds the click to DoExport and finally calls
 * Invalidate. The button, the CSS provider and the binding stay in _disposable until Dispose.
 */
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Gtk;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.WaveformNavigator;
using GarraRioViews;

namespace GarraRio.GTK.WaveformNavigator
{
	/// <summary>
	/// Displays the button used to invoke the Export trigger timestamps dialog.
	/// </summary>
	public class ExportTriggerTimestampsView : Grid
	{
		#region Constants

		private const string BUTTON_TEXT = "CommonTerms.ExportTimestamps";
		private const string BUTTON_ICON = "IconsImages.General_Export_104x64";

		#endregion

		#region Fields

		private ThemedImageLabelButton _button;

		private readonly CompositeDisposable _disposable = new CompositeDisposable();
		private readonly ExportTriggerTimestampsViewModel _vm;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public ExportTriggerTimestampsView(ExportTriggerTimestampsViewModel vm)
		{
			_vm = vm;
			Initialize();
			// Theme has to run after Initialize because it styles _button, which is null until
			// Initialize creates it.
			Theme();
			AttachBindings();
			_vm.Invalidate();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initialize control.
		/// </summary>
		private void Initialize()
		{
			Hexpand = true;
			Halign = Align.Fill;
			ColumnHomogeneous = true;

			MarginTop = 5;
			MarginBottom = 15;

			_button = new ThemedImageLabelButton(BUTTON_TEXT, BUTTON_ICON, PositionType.Right, false, 24, 16, Align.Center, Align.Center, 5, 5, "mediumFont")
			{
				Rounded = true,
				HeightRequest = 22,
				Halign = Align.Fill,
				Hexpand = false
			};

			_disposable.Add(_button);

			Attach(_button, 0, 0, 1, 1);
		}

		/// <summary>
		/// Style this widget.
		/// </summary>
		private void Theme()
		{
			// Double-brace names are placeholders that are filled when the template is applied,
			// and the $disabled one is defined locally below. The * selectors carry each state's
			// colours onto the button's child image and label.
			const string theme = @"
@define-color fb_fg_normal {{ButtonNormalForegroundColor}};
@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fb_border_normal {{ButtonNormalBorderColor}};
@define-color fb_fg_hover {{ButtonHoverForegroundColor}};
@define-color fb_bg_hover {{ButtonHoverBackgroundColor}};
@define-color fb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};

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
  color: {{ButtonDisabledBorderColor}};
  border-color: {{ButtonDisabledBorderColor}};
}

.title_label_colour {
  color: {{MainWindowForegroundColor}};
  font-size: {{$mediumFont}};
}";

			var vse = new VariableSubstitutionEngine();
			// Gives two candidate values for $disabled: insensitive, tied to GtkVersion(3, 18),
			// and disabled, with no version. GTK 3 releases before 3.20 named this widget state
			// :insensitive in CSS, and the engine decides which value applies.
			vse.Define(
				"disabled",
				new List<VariableMapping>
				{
					new VariableMapping(new GtkVersion(3, 18), "insensitive"),
					new VariableMapping(null, "disabled")
				});

			var css = new ThemeCssProvider(theme, vse);
			_disposable.Add(css);
			// Applies the icon_button class so that the rules above reach _button and its
			// children.
			css.ThemeWidget(_button, "icon_button");
		}

		/// <summary>
		/// Attach controls to their appropriate methods.
		/// </summary>
		private void AttachBindings()
		{
			// The returned subscription goes into _disposable, so the link to DoExport is released
			// with the rest in Dispose.
			_disposable.Add(_button.AttachObserver( _vm.DoExport));
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_disposable.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
