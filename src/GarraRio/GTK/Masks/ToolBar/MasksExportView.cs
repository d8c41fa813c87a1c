/*
 * Shows one themed image-and-label button on the masks toolbar that runs the view model's Export
 * command. InitView creates the button and subscribes to its label-collapse event, Style applies
 * the shared button stylesheet, and Bind attaches the command, so the constructor must call them
 * in that order. While the label is collapsed the button asks for 40 pixels of width, and 80 when
 * the label is restored. The initial request of 100 holds only until the first collapse change.
 * Every resource, including the event unsubscription, is released through one CompositeDisposable.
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
	public class MasksExportView : Grid
	{
		/// <summary>
		/// Localisation key for the caption and resource id for the icon, both passed straight to
		/// ThemedImageLabelButton.
		/// </summary>
		private readonly string _id = "Masks.Toolbar.Export";
		private readonly string _iconId = "IconsImages.General_Export_104x64";
		private readonly int _iconWidth = 24;
		private readonly int _iconHeight = 16;
		/// <summary>
		/// MainArea_LabelCollapseChanged applies these two widths.
		/// </summary>
		private readonly int _collapsedWidth = 40;
		private readonly int _expandedWidth = 80;

		/// <summary>
		/// The ViewModel bound to this view.
		/// </summary>
		private readonly MasksExportViewModel vm;
		private ThemedImageLabelButton? _mainArea;
		private readonly CompositeDisposable disposable = new CompositeDisposable();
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

		public MasksExportView(MasksExportViewModel vm)
		{
			this.vm = vm;

			this.InitView();
			this.Style();
			this.Bind();

			vm.Invalidate();
		}

		private void InitView()
		{
			// The icon sits to the right of the text at 24 by 16 pixels and is centred both ways.
			_mainArea = new ThemedImageLabelButton(_id, _iconId, PositionType.Right, false, _iconWidth, _iconHeight, Align.Center, Align.Center, 5, 5, "mediumFont")
			{
				Rounded = true,
				HeightRequest = 22,
				WidthRequest = 100,
				Hexpand = false
			};
			disposable.Add(_mainArea);
			_mainArea.LabelCollapseChanged += MainArea_LabelCollapseChanged;

			// Unhooks the handler when the composite is disposed, so later collapse events no
			// longer reach this view.
			disposable.Add(Disposable.Create(() =>
			{
				_mainArea.LabelCollapseChanged -= MainArea_LabelCollapseChanged;
			}));

			Attach(_mainArea, 0, 0, 1, 1);

		}

		private void MainArea_LabelCollapseChanged(bool isCollapsed)
		{
			// For example, a collapsed label gives a WidthRequest of 40 and a restored one gives
			// 80.
			_mainArea!.WidthRequest = isCollapsed ? _collapsedWidth : _expandedWidth;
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
			ThemeCssProvider theme = new ThemeCssProvider(
				buttonStyle, mapper);
			disposable.Add(theme);
			theme.ThemeWidget(_mainArea, "icon_button");
		}

		private void Bind()
		{
			// Attaches the button to vm.Export; the subscription is disposed with the view.
			disposable.Add(_mainArea!.AttachObserver(vm.Export));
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
