/*
 * Edits the maximum buffer count. A calculator entry bound to MaxBuffers and limited by Range sits
 * inside a plus/minus group whose buttons run PreviousMaxBuffers and NextMaxBuffers, under a
 * localized caption with a context-help button. Releasing the left mouse button on the entry opens
 * the calculator popup. The constructor builds, binds and themes the widgets and then calls
 * Invalidate, and Dispose unhooks the click handler and releases everything gathered in
 * _disposable.
 */
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.GTK;
using Gtk;
using System;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.WaveformNavigator;
using Velbebex.Services.Engineering;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Engineering.NumberFormat;

namespace GarraRioViews
{
	/// <summary>
	/// Displays the max buffers option and the next/previous max buffers buttons.
	/// </summary>
	internal sealed class MaxBuffersView : Grid
	{
		private readonly MaxBuffersViewModel _vm;
		private readonly CompositeDisposable _disposable = new CompositeDisposable();

		private Label _label;
		private PlusMinusGroup _plusMinusGroup;
		private CalculatorEntry<MaxBuffersViewModel> _entry;
		private EventBox _ebEntry;
		private ContextHelpButton _maxBufferFeatureHelpBtn;

		/// <summary>
		/// Resolved from the IoC container in the field initializer, so it is ready before
		/// Initialize uses it for the entry's number formats.
		/// </summary>
		private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();

		public MaxBuffersView(MaxBuffersViewModel vm)
		{
			_vm = vm;
			Initialize();
			AttachBindings();
			Theme();
			_vm.Invalidate();
		}

		/// <summary>
		/// Initialize this control.
		/// </summary>
		private void Initialize()
		{
			Valign = Align.Start;
			ColumnHomogeneous = true;

			_label = new Label();
			_maxBufferFeatureHelpBtn = new ContextHelpButton("ContextHelp.MaxBuffers", "IconsImages.General_InfoButton_alpha_40x40", "")
			{
				MarginStart = 8
			};

			// Both number formats receive the localized CommonTerms.--.-- string. The SI format
			// uses 0 decimal places and the other uses 7 significant figures.
			_entry = new CalculatorEntry<MaxBuffersViewModel>(
				_vm,
				vm => vm.MaxBuffers,
				vm => vm.Range,
				NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => 0, _localizer.GetString("CommonTerms.--.--")),
				NumberFormatSignificantFigures.CreateSignificantFigures(() => 7, _localizer.GetString("CommonTerms.--.--")),
				PositionType.Bottom

			);

			// The entry is wrapped in an EventBox so that button-release events on it can be
			// caught to open the calculator.
			_ebEntry = new EventBox
			{
				Child = _entry,
				HeightRequest = 22
			};
			_ebEntry.ButtonReleaseEvent += HandlePopupCalculator;

			_plusMinusGroup = new PlusMinusGroup(
				_ebEntry,
				_vm.PreviousMaxBuffers,
				_vm.NextMaxBuffers,
				20,
				11,
				false,
				true)
			{
				Halign = Align.Fill,
				Hexpand = true,
				Valign = Align.End,
				HeightRequest = 22,
				MarginTop = 5
			};

			var grid = new Grid();
			grid.Attach(_label, 0, 0, 1, 1);
			grid.Attach(_maxBufferFeatureHelpBtn, 1, 0, 1, 1);
	
			this.Attach(grid, 0, 0, 3, 1);
			this.Attach(_plusMinusGroup, 0, 1, 2, 1);

			_disposable.Add(_label);
			_disposable.Add(_maxBufferFeatureHelpBtn);
			_disposable.Add(_plusMinusGroup);
			_disposable.Add(_entry);
		}

		/// <summary>
		/// Attach any theme related bindings to widgets.
		/// </summary>
		private void Theme()
		{
			var css = new ThemedCssProvider();
			css.ThemeWidget(_label);
			_disposable.Add(css);
		}

		/// <summary>
		/// Attach bindings to view model.
		/// </summary>
		private void AttachBindings()
		{
			_disposable.Add(_label.Localize("CommonTerms.MaxBuffers"));
		}

		/// <summary>
		/// Handle when the textbox is clicked.
		/// </summary>
		private void HandlePopupCalculator(object o, ButtonReleaseEventArgs args)
		{
			// Only mouse button 1, the primary button, opens the popup, and other buttons are
			// ignored.
			if (args.Event.Button != 1) return;

			_entry.ShowPopup();
		}

		/// <summary>
		/// Protected due to MSDN override documentation.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				// Detaching the handler drops the event box's reference to this view before the
				// owned widgets are disposed.
				_ebEntry.ButtonReleaseEvent -= HandlePopupCalculator;
				_disposable.Dispose();
			}
		}
	}
}
