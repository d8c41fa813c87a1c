/*
 * Builds the sweep frequency-increment control: a localized caption above a calculator entry for
 * the view model's FrequencyIncrement. The entry is limited by the view model's Range and shows
 * three decimals. It is wrapped in a plus-minus group whose buttons call the view model's Previous
 * and Next. A left click released over the entry opens its calculator popup, and the
 * IsCalculatorEnabled flag switches both the entry and the buttons on or off. InitializeComponents
 * must run before SetBindings, because the bindings use the caption and the enable callback
 * touches the entry and the group. Every child control, the CSS provider and every binding handle
 * go into one CompositeDisposable that Dispose releases.
 */
using System;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.SweepTab
{
	public class SignalGeneratorSweepFrequencyIncrementView : Grid
	{
		private const string cCaptionText = "SigGen.FrequencyIncrementLabel";
		private readonly SignalGeneratorSweepFrequencyIncrementViewModel _vm;

		private PlusMinusGroup _calculatorEntryPlusMinus;
		private CalculatorEntry<SignalGeneratorSweepFrequencyIncrementViewModel> _calculatorEntry;
		private Label _caption;
		private EventBox _eventBox;
		
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		
		public SignalGeneratorSweepFrequencyIncrementView( SignalGeneratorSweepFrequencyIncrementViewModel vm )
		{
			_vm = vm;

			InitializeComponents();
			SetBindings();

			// Invalidate runs only after the widgets and bindings exist, so whatever it triggers
			// finds them in place.
			_vm.Invalidate();
		}

		private void InitializeComponents()
		{
			_caption = new Label
			{
				Halign = Align.Start,
				HeightRequest = 15,
				MarginBottom = 5,
			};

			_calculatorEntry = new CalculatorEntry<SignalGeneratorSweepFrequencyIncrementViewModel>( _vm,
																									vm => vm.FrequencyIncrement,
																									vm => vm.Range,
																									decimalPlaces: 3 );

			_disposables.Add( _calculatorEntry );

			_eventBox = new EventBox
			{
				Halign = Align.Fill,
				Hexpand = true,
				Valign = Align.Fill,
				Vexpand = true
			};

			// The entry sits inside an expanding event box, which receives the button release, so
			// a click anywhere over the entry area reaches HandleButtonReleaseEvent.
			_eventBox.Add( _calculatorEntry );
			_eventBox.ButtonReleaseEvent += HandleButtonReleaseEvent;

			// The event box, not the bare entry, is what the plus-minus group wraps, so the click
			// handling travels with the entry.
			_calculatorEntryPlusMinus = new PlusMinusGroup( _eventBox,
															_vm.Previous,
															_vm.Next,
															UpDownGroupDimensions.ButtonWidth,
															11,
															false,
															true )
			{
				HeightRequest = 22,
				Halign = Align.Start,
				WidthRequest = 128
			};

			_disposables.Add( _calculatorEntryPlusMinus );

			var cssProvider = new ThemedCssProvider();
			_disposables.Add( cssProvider );
			
			cssProvider.ThemeWidget( _caption );

			_calculatorEntry.StyleContext.AddClass( "velbebex_medium_font_size" );

			// The caption spans three columns in row 0, and the plus-minus group spans two columns
			// in row 1.
			Attach( _caption, 0, 0, 3, 1 );
			Attach( _calculatorEntryPlusMinus, 0, 1, 2, 1 );
		}

		private void SetBindings()
		{
			_disposables.Add( _caption.Localize( cCaptionText ) );
			
			// Disables/enables the entry depending on the mode.
			_disposables.Add( this.AttachMethodUp( _vm, () => _vm.IsCalculatorEnabled, IsCalculatorEnabled ) );
		}
		
		private void HandleButtonReleaseEvent( object sender, ButtonReleaseEventArgs e )
		{
			if( e.Event.Button == 1 ) // left mouse
			{
				_calculatorEntry.ShowPopup();
			}
		}

		private void IsCalculatorEnabled( bool isCalculatorEnabled )
		{
			_calculatorEntry.Sensitive  = isCalculatorEnabled;
			_calculatorEntryPlusMinus.Sensitive = isCalculatorEnabled;
		}

		/// <summary>
		/// Clean up resources that are out of scope at the end of the widget's life.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Detaches the click handler before the composite disposes the entry that the
				// handler calls into.
				_eventBox.ButtonReleaseEvent -= HandleButtonReleaseEvent;
				_disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
