/*
 * Shows a single themed button on the masks toolbar that runs the view model's ApplyAndClose
 * command, and switches its caption between the "Apply" and "Apply and close" strings as IsEditing
 * changes. The constructor builds the button, then styles it, then binds it, because styling and
 * binding both use the button that InitView creates. The button, the theme provider and both
 * bindings go into one CompositeDisposable, which Dispose releases.
 */
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.Resources;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Masks.Toolbar;

namespace GarraRio.GTK.Masks.ToolBar
{
	public class MasksApplyAndCloseView : Grid
	{
		private readonly MasksApplyAndCloseViewModel vm;
		private FixedButton? _mainArea; 
		private readonly CompositeDisposable disposable = new CompositeDisposable();
		/// <summary>
		/// Resolved once for the type from the default IoC container and shared by every instance;
		/// both caption lookups go through it.
		/// </summary>
		private static readonly Localizer Localizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>(Velbebex.MVVM.IoC.VelbebexIoC.DefaultInstanceName);
		private const string MasksApplyAndClose = "Masks.Toolbar.ApplyAndClose";
		private const string MasksApply = "Masks.Toolbar.Apply";
		/// <summary>
		/// Raw-string stylesheet; ThemeCssProvider fills in the {{...}} placeholders, taking
		/// {{$disabled}} from the mapper that Style defines.
		/// </summary>
		private readonly string buttonStyle = """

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
		  border-color: {{ButtonDisabledBorderColor}};
		}
		""";

		public MasksApplyAndCloseView(MasksApplyAndCloseViewModel vm)
		{
			this.vm = vm;

			this.InitView();
			this.Style();
			this.Bind();

			// Runs last, after Bind has attached the caption and command bindings.
			vm.Invalidate();
		}

		private void InitView()
		{
			// The caption is "Apply" while editing, otherwise "Apply and close"; Bind keeps it in
			// step with IsEditing.
			_mainArea = new FixedButton(
				Localizer.GetString(vm.IsEditing
					? MasksApply
					: MasksApplyAndClose), true, true)
			{
				WidthRequest = 100,
				HeightRequest = 22
			};

			// Kept in the composite so that disposing the view also disposes the button.
			disposable.Add(_mainArea);
			Attach(_mainArea, 0, 0, 1, 1);
		}

		private void Style()
		{
			VariableSubstitutionEngine mapper = new VariableSubstitutionEngine();
			// Defines two candidate names for the disabled pseudo-class, one tied to GTK 3.18 and
			// one with no version, for the stylesheet's disabled rule.
			mapper.Define("disabled",
				new List<VariableMapping>()
				{
					new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
					new VariableMapping(null, "disabled")
				});
			ThemeCssProvider theme = new ThemeCssProvider(
				buttonStyle, mapper);
			disposable.Add(theme);
			theme.ThemeWidget(_mainArea, "icon_button");
		}

		private void Bind()
		{
			// Both subscriptions are kept in the composite; disposing it detaches the command and
			// stops caption updates.
			disposable.Add(_mainArea!.AttachObserver(vm.ApplyAndClose));
			disposable.Add(vm.AttachMethodUp(() => vm.IsEditing, editing => _mainArea!.Label = Localizer.GetString(editing ? MasksApply : MasksApplyAndClose)));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Releases the button, the theme provider and the bindings before the base widget
				// is torn down.
				disposable.Dispose();
			}

			base.Dispose(disposing);
		}

	}
}
