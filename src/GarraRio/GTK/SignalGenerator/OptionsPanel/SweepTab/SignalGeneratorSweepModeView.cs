/*
 * Builds the sweep on/off selector: a localized, themed caption above a two-button panel. The
 * panel's Off and On buttons are tied to the view model's Off/IsOff and On/IsOn members, and the
 * panel's Sensitive state follows the view model's Available flag. The caption binding, the CSS
 * provider, the panel and the binding handle all go into one CompositeDisposable that Dispose
 * releases. Invalidate is called only after the controls and the binding exist.
 */
using System.Reactive.Disposables;

using Velbebex.MVVM.GTK.Binding;
using GarraRio.GTK.Controls;

using Gtk;

using GarraRioViews;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.SweepTab
{
	public class SignalGeneratorSweepModeView : Grid
	{
		private const string cCaptionText = "SigGen.SweepModeLabel";
		private const string cOffButtonText = "CommonTerms.Off";
		private const string cOnButtonText = "CommonTerms.On";
		private readonly SignalGeneratorSweepModeViewModel _vm;

		private readonly CompositeDisposable _disposables = new CompositeDisposable();

		public SignalGeneratorSweepModeView( SignalGeneratorSweepModeViewModel vm )
		{
			_vm = vm;

			InitializeComponents();

			_vm.Invalidate();
		}

		private void InitializeComponents()
		{
			Label caption = new Label
			{
				Halign = Align.Start,
				HeightRequest = 15,
				MarginBottom = 5,
			};
			_disposables.Add( caption.Localize( cCaptionText ) );

			var cssProvider = new ThemedCssProvider();
			_disposables.Add( cssProvider );
			
			cssProvider.ThemeWidget( caption );

			var viewToggle = new ButtonPanel<SignalGeneratorSweepModeViewModel>( _vm )
			{
				Halign = Align.Start,
				HeightRequest = 22,
				WidthRequest = 128,
				ColumnHomogeneous = true,
			};

			_disposables.Add( viewToggle );

			// Off is created before On, so it comes first in the panel; each returned button is
			// held to 22 pixels, matching the panel's own height request.
			viewToggle.CreateButton( _vm.Off, vm => vm.IsOff, cOffButtonText, -1, true, false, -1, -1, false, true ).HeightRequest = 22;
			viewToggle.CreateButton( _vm.On, vm => vm.IsOn, cOnButtonText, -1, false, true, -1, -1, false, true ).HeightRequest = 22;

			_disposables.Add( viewToggle.AttachPropertyUp( _vm,
														   () => Sensitive,
														   () => _vm.Available ) );

			// The caption spans three columns in row 0, and the toggle panel spans two columns in
			// row 1.
			Attach( caption, 0, 0, 3, 1 );
			Attach( viewToggle, 0, 1, 2, 1 );
		}
		
		/// <summary>
		/// Clean up resources that are out of scope at the end of the widget's life.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				_disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
