/*
 * Builds the capture-time setting: a localized, themed caption with a context-help button sits
 * above an Off/On pair of buttons that run the view model's OffCommand and OnCommand and are
 * highlighted from IsCaptureTimeOff and IsCaptureTimeOn. The constructor builds and themes the
 * widgets, binds the caption text and then calls Invalidate on the view model. The owned
 * disposables are collected in _disposable and released together in Dispose.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.GTK;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.WaveformNavigator;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
 

namespace GarraRio.GTK.WaveformNavigator
{
	/// <summary>
	/// Displays the capture time options.
	/// </summary>
	public class CaptureTimeVisibilityOptionView : Grid
	{
		private readonly CaptureTimeVisibilityOptionViewModel _vm;
		/// <summary>
		/// Holds the button panel, help button, CSS provider and localization binding so that
		/// Dispose can release them in one call.
		/// </summary>
		private readonly CompositeDisposable _disposable =   new CompositeDisposable();

		private Label _label;
		private ButtonPanel<CaptureTimeVisibilityOptionViewModel> _row;
		private ContextHelpButton _onOffFeatureHelpBtn;

		public CaptureTimeVisibilityOptionView( CaptureTimeVisibilityOptionViewModel vm)
		{
			_vm = vm;
			Initialize();
			AttachBindings();
			_vm.Invalidate();
		}

		/// <summary>
		/// Initialize control.
		/// </summary>
		private void Initialize()
		{
			Hexpand = true;
			Halign = Align.Fill;
			MarginTop = 15;
			ColumnHomogeneous = true;

			_label = new Label
			{
				Halign = Align.Start,
				Hexpand = true,
				Valign = Align.End,
				HeightRequest = 15
			};

			_row = new ButtonPanel<CaptureTimeVisibilityOptionViewModel>(_vm)
			{
				Halign = Align.Fill,
				Hexpand = true,
				Valign = Align.Start,
				HeightRequest = 22,
				MarginTop = 5,
				ColumnHomogeneous = true
			};

			// Each returned button's height is forced to 22 to match the panel's HeightRequest.
			// The On button below swaps the values of the fifth and sixth arguments.
			_row.CreateButton(_vm.OffCommand, vm => vm.IsCaptureTimeOff, "CommonTerms.Off", -1, true, false, -1, -1, false, true).HeightRequest = 22;
			_row.CreateButton(_vm.OnCommand, vm => vm.IsCaptureTimeOn, "CommonTerms.On", -1, false, true, -1, -1, false, true).HeightRequest = 22;

			_onOffFeatureHelpBtn = new ContextHelpButton("ContextHelp.WaveformBuffer_CaptureTime", "IconsImages.General_InfoButton_alpha_40x40", _vm.ToolTipHyperlinkId)
			{
				MarginStart = 8
			};

			_disposable.Add(_row);
			_disposable.Add(_onOffFeatureHelpBtn);

			var childLeftGrid = new Grid
			{
				Halign = Align.Start
			};

			childLeftGrid.Attach(_label, 0, 0, 1, 1);
			childLeftGrid.Attach(_onOffFeatureHelpBtn, 1, 0, 1, 1);

			// With ColumnHomogeneous set, the caption grid spans all three equal columns while the
			// button row spans only the first two, so the buttons take two thirds of the width.
			this.Attach(childLeftGrid, 0, 0, 3, 1);
			this.Attach(_row, 0, 1, 2, 1);

			InitTheme();
		}

		/// <summary>
		/// Initialize any theme related bindings.
		/// </summary>
		private void InitTheme()
		{
			var themedCss = new ThemedCssProvider();
			_disposable.Add(themedCss);
			themedCss.ThemeWidget(_label, "velbebex_medium_font_size");
		}

		/// <summary>
		/// Attach to view model.
		/// </summary>
		private void AttachBindings()
		{
			_disposable.Add(_label.Localize("CommonTerms.CaptureTime"));
		}

		/// <summary>
		/// Protected due to MSDN override documentation.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_disposable.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
