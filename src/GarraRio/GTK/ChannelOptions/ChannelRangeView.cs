/*
 * Shows one selectable channel range as a button whose text is the localized name of the view
 * model's range. The constructor builds a label inside a fixed-size box inside a Layout, then
 * subscribes to the view model's Selected, ChannelEnabled and AutoEnabled changes, and each of
 * these re-applies the selection style through the base button's SelectionChanged. A button
 * release runs the view model's SelectRange command. Widgets and subscriptions are registered with
 * the inherited Disposable so they are released with the button.
 */
using Gdk;
using Gtk;
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.ChannelOptions;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.IoC;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.GTK;

namespace GarraRio.GTK.ChannelOptions
{
	public class ChannelRangeView : GridButton
	{
		readonly ChannelRangeViewModel _vm;

		// Main Widgets
		private FixedSizedTextBox _label;
		private Box _widgetBox;
		private Layout _layout;

		private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();

		/// <summary>
		/// Init must run first because AttachVM writes to the label and subscribes to it;
		/// Invalidate comes last, after every subscription is in place.
		/// </summary>
		public ChannelRangeView(ChannelRangeViewModel vm)
		{
			_vm = vm;
			Init();
			AttachVM();
			_vm.Invalidate();
		}

		private void Init()
		{
			this.Hexpand = true;
			this.Halign = Align.Fill;

			_label = new FixedSizedTextBox
			{
				MaxFontSize = FontSizeVariables.MediumFontSize,
				Hexpand = true,
				Vexpand = false,
				Halign = Align.Center,
				Valign = Align.Center,
				MaxHeight = 28
			};
			_label.SplitStrings.Add(" ");
			// These are alternative arrangements of one, two, four and five parts, and several of
			// them break lines at different points.
			_label.Templates = new[]
			{
				"{0}",
				"{0} {1}",
				"{0}" + Environment.NewLine + "{1}",
				"{0} {1} {2} {3}",
				"{0} {1} {2}" + Environment.NewLine + "{3}",
				"{0} {1}" + Environment.NewLine + "{2}" + Environment.NewLine + "{3}",
				"{0} {1} {2} {3} {4}",
				"{0} {1} {2}" + Environment.NewLine + "{3} {4}",
				"{0}" + Environment.NewLine + "{1} {2}" + Environment.NewLine + "{3}" + Environment.NewLine + "{4}"
			};
			Disposable.Add(_label);

			var themeCss = new ThemeCssProvider(_css, null);
			Disposable.Add(themeCss);
			themeCss.ThemeWidget(_label, new[] { "velbebex_medium_font_size" }, false);

			_widgetBox = new Box(Orientation.Horizontal, 0) { WidthRequest = 60, HeightRequest = 30 };
			_widgetBox.Add(_label);
			_layout = new Layout(null, null);
			_layout.Add(_widgetBox);
			Disposable.Add(_widgetBox);
			Disposable.Add(_layout);
			this.Add(_layout);
		}

		protected override void OnSizeAllocated(Gdk.Rectangle allocation)
		{
			// For a 60-pixel allocation the label may use 56 pixels, which leaves 2 on each side,
			// while the box takes the full 60. Both values are set before the base allocation
			// runs.
			_label.MaxWidth = allocation.Width - 4;
			_widgetBox.WidthRequest = allocation.Width;
			base.OnSizeAllocated(allocation);
		}

		private void AttachVM()
		{
			Disposable.Add(_vm.AttachMethodUp(() => _vm.Selected, _ => ResetStyle()));
			Disposable.Add(_vm.AttachMethodUp(() => _vm.ChannelEnabled, _ => ResetStyle()));
			Disposable.Add(_vm.AttachMethodUp(() => _vm.AutoEnabled, _ => ResetStyle()));

			// The text is set once here from the range's resource key and is not bound, so a later
			// change to Range is not shown.
			_label.ContentText = _localizer.GetString(_vm.Range.ToResourceString());

			ResetStyle();
		}

		private void ResetStyle()
		{
			// Returns without restyling once the inherited Disposable has been disposed, so a late
			// property change does not reach released widgets.
			if(Disposable.IsDisposed) return;
			var autoChannel = _vm.AutoEnabled;
			var selected = _vm.Selected;

			SelectionChanged(selected, autoChannel);
		}

		protected override bool OnButtonReleaseEvent(EventButton evnt)
		{
			_vm.SelectRange.Execute(null);
			return base.OnButtonReleaseEvent(evnt);
		}

		static readonly string _css = @"

@define-color gb_fg_selected {{ButtonSelectedForegroundColor}};
.selected,
.selected * {
  color: @gb_fg_selected;
}
";
	}
}
