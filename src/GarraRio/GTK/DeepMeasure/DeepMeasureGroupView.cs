/*
 * Renders a deep-measure virtual channel as a compact bordered tile holding a lozenge icon and the
 * channel name, styled by the stylesheet built in LoadCss. The name is kept in step with the view
 * model's VirtualChannelName through a binding that calls SetName. A left-button release on the
 * tile runs the view model's ShowPanel command. ChannelIndex forwards the view model's index, and
 * the icon, binding and CSS provider live in one CompositeDisposable released in Dispose.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.ViewModels.DeepMeasure;
using GarraRio.GTK.Interfaces;
using Gtk;
using Gdk;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.Controls.Themed;
using Pango;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.Base;
using GarraRioViews;

namespace GarraRio.GTK.DeepMeasure
{
	public class DeepMeasureGroupView : EventBox, IVirtualChannelView
	{
		private readonly DeepMeasureGroupViewModel viewModel;
		private readonly CompositeDisposable disposables;
		private FixedSizedTextBox nameTextBox;
		private VariableSubstitutionEngine variableEngine;
		private ThemeCssProvider cssProvider;
		private ThemedImage lozengeImage;

		public DeepMeasureGroupView(DeepMeasureGroupViewModel vm)
		{
			this.viewModel = vm;
			this.disposables = new CompositeDisposable();
			this.BuildLayout();
			this.BindName();
			((ViewModelBase)this.viewModel).Invalidate();
		}

		public int ChannelIndex
		{
			get
			{
				return ((Velbebex.ViewModels.VirtualChannels.VirtualChannelGroupViewModelBase)this.viewModel).ChannelIndex;
			}
		}

		/// <summary>
		/// Sizes the text box to leave room for the icon: textWidth = NormalWidth - 5 + 1 - (10 +
		/// 20 + 10), which is 44 pixels less than the tile. For example, a NormalWidth of 200 gives
		/// the text 156. Longer names are ellipsized in the middle and cropped at that width.
		/// </summary>
		private void BuildLayout()
		{
			base.Margin = 0;
			base.WidthRequest = UpDownGroupDimensions.NormalWidth;
			int leftMargin = 10;
			int rightMargin = 10;
			HBox hBox = new HBox()
			{
				HeightRequest = UpDownGroupDimensions.SmallHeight
			};
			((Gtk.Widget)hBox).Margin = 0;
			this.lozengeImage = new ThemedImage("IconsImages.DeepMeasure_Lozenge_64x64", false, 16, 16)
			{
				MarginLeft = leftMargin
			};
			this.disposables.Add((System.IDisposable)this.lozengeImage);
			int textWidth = UpDownGroupDimensions.NormalWidth - 5 + 1 - (leftMargin + 20 + rightMargin);
			this.nameTextBox = new FixedSizedTextBox
			{
				Valign = Align.Center,
				Halign = Align.Center,
				Hexpand = false,
				Vexpand = false,
				WidthRequest = textWidth,
				MarginRight = rightMargin,
				Ellipsize = EllipsizeMode.Middle,
				CropText = true,
				MaxWidth = textWidth,
				MaxFontSize = FontSizeVariables.FixedTextMaxFontSize
			};
			((Box)hBox).PackStart((Gtk.Widget)this.lozengeImage, false, false, 0U);
			((Box)hBox).PackEnd(this.nameTextBox, false, false, 0U);
			this.Add((Gtk.Widget)hBox);
			// LoadCss must run before the ThemeWidget calls below, because it is what assigns
			// cssProvider.
			this.LoadCss();
			this.cssProvider.ThemeWidget((Gtk.Widget)this.nameTextBox, "velbebex_normal_font_size", false);
			this.cssProvider.ThemeWidget((Gtk.Widget)this, new string[]
			{
				"bordered_box"
			}, false);
			this.disposables.Add((System.IDisposable)this.cssProvider);
			base.ShowAll();
		}

		/// <summary>
		/// Creates the substitution engine if there is none yet and defines a "disabled" variable,
		/// with one mapping tied to GTK 3.18 and a fallback mapping. It then builds the provider
		/// from the stylesheet with that engine; if a provider already exists, it reloads the same
		/// stylesheet into it instead. The {{...}} placeholders stay in the text for the theming
		/// code to resolve.
		/// </summary>
		private void LoadCss()
		{
			if (this.variableEngine == null)
			{
				this.variableEngine = new VariableSubstitutionEngine();
			}
			this.variableEngine.Define("disabled", new System.Collections.Generic.List<VariableMapping>
			{
				new VariableMapping(new GtkVersion(3U, 18U, null), "insensitive"),
				new VariableMapping(null, "disabled")
			});
			if (object.Equals(this.cssProvider, default(ThemeCssProvider)))
			{
				this.cssProvider = new ThemeCssProvider(string.Concat(new string[]
				{
					"\r\n",
					".crv_normal_text {\r\n  font-size: {{$largeFont}};\r\n  font-stretch: ultra-condensed;\r\n}\r\n.crv_large_text {\r\n  font-size: {{$largeFont}};\r\n  font-stretch: ultra-condensed;\r\n}\r\n\r\n.bordered_box {\r\n  border-style: solid;\r\n  border-width: 1px;\r\n  border-color: {{UpDownGroupEnabledBorderColor}};\r\n  color: {{UpDownGroupContainerEnabledForegroundColor}};\r\n  border-radius: {{$largeCornerRadius}};\r\n  background-image: none;\r\n  background-color: {{UpDownGroupContainerEnabledBackgroundColor}};\r\n}\r\n"
				}), this.variableEngine);
				return;
			}
			this.cssProvider.LoadCss(string.Concat(new string[]
			{
				"\r\n",
				".crv_normal_text {\r\n  font-size: {{$largeFont}};\r\n  font-stretch: ultra-condensed;\r\n}\r\n.crv_large_text {\r\n  font-size: {{$largeFont}};\r\n  font-stretch: ultra-condensed;\r\n}\r\n\r\n.bordered_box {\r\n  border-style: solid;\r\n  border-width: 1px;\r\n  border-color: {{UpDownGroupEnabledBorderColor}};\r\n  color: {{UpDownGroupContainerEnabledForegroundColor}};\r\n  border-radius: {{$largeCornerRadius}};\r\n  background-image: none;\r\n  background-color: {{UpDownGroupContainerEnabledBackgroundColor}};\r\n}\r\n"
			}));
		}

		private void BindName()
		{
			this.disposables.Add(ViewModelBaseExtensions.AttachMethodUp<DeepMeasureGroupViewModel, string>(this.viewModel, (System.Linq.Expressions.Expression<Func<string>>)(() => this.viewModel.VirtualChannelName), new Action<string>(this.SetName)));
		}

		/// <summary>
		/// Only the primary button (1) opens the panel and marks the event handled. Any other
		/// button returns false, so GTK keeps propagating the event.
		/// </summary>
		protected override bool OnButtonReleaseEvent(EventButton evnt)
		{
			if (evnt.Button != 1U)
			{
				return false;
			}
			this.viewModel.ShowPanel.Execute(null);
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Target of the VirtualChannelName binding. Each change in the view model replaces the
		/// text shown in the tile.
		/// </summary>
		private void SetName(string name)
		{
			this.nameTextBox.ContentText = name;
		}
	}
}
