/*
 * Builds the triggers tab by stacking one child view per trigger sub-view-model in a single grid
 * column. Each child is created through the view locator resolved from the default IoC container.
 * In demo mode, a wrapped notice with a help button linking to the view model's AwgHyperlinkId is
 * added first, so it lands above the sub-views. Rows are assigned from the current child count, so
 * the order of the calls in InitializeComponents is the top-to-bottom order on screen. Created
 * widgets and helpers are collected in one CompositeDisposable released by Dispose.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;

using Velbebex.MVVM.GTK.Binding;
using GarraRio.GTK.Controls;

using Gtk;

using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab;
using Pango;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.TriggersTab
{
	public class SignalGeneratorTriggersTabView : Grid
	{
		private readonly SignalGeneratorTriggersTabViewModel _vm;
		private readonly IViewLocator _viewLocator;

		private readonly CompositeDisposable _disposables = new CompositeDisposable();

		public SignalGeneratorTriggersTabView( SignalGeneratorTriggersTabViewModel viewModel )
		{
			_vm = viewModel;
			_viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

			InitializeComponents();

			_vm.Invalidate();
		}

		#region Initialize the GUI components that do not get updated with the view model.

		private void InitializeComponents()
		{
			MarginLeft = 9;
			MarginBottom = 10;

			if( _vm.IsDemoMode )
			{
				ShowNotAvailableInDemoMode();
			}

			AddSubViewToLastRow( _vm.SignalGeneratorTriggersModeViewModel );
			AddSubViewToLastRow( _vm.SignalGeneratorTriggersSourceViewModel );
			AddSubViewToLastRow( _vm.SignalGeneratorExtTriggerTypeViewModel );
			AddSubViewToLastRow( _vm.SignalGeneratorCyclesPerTriggerViewModel );
			AddSubViewToLastRow( _vm.SignalGeneratorExtTriggerThresholdViewModel );
			AddSubViewToLastRow( _vm.SignalGeneratorManualTriggerViewModel );
		}

		#endregion

		/// <summary>
		/// Add a subview to the last RowCount row of the grid.
		/// </summary>
		/// <param name="subviewViewModel">The subview view model.</param>
		void AddSubViewToLastRow( ViewModelBase subviewViewModel )
		{
			// A view that is null or not a Widget is skipped without error, and because rows come
			// from the child count, it leaves no empty row behind.
			if( !( _viewLocator.CreateView( subviewViewModel ) is Widget subview ) )
				return;
			
			subview.MarginTop = 15;
			_disposables.Add( subview );
			// Each attach adds exactly one direct child, so the child count is the next free row.
			// With the demo notice present the mode view goes to row 1; otherwise it goes to row
			// 0.
			int rowCount = Children.Length;
			Attach( subview, 0, rowCount, 1, 1 );
		}

		/// <summary>
		/// Add the not available in demo mode message and hyperlink.
		/// </summary>
		private void ShowNotAvailableInDemoMode()
		{
			// Word wrapping combined with Xalign 0 keeps the wrapped lines of the message
			// left-aligned.
			Label notAvailableMessageLabel = new Label
			{
				LineWrap = true,
				LineWrapMode = Pango.WrapMode.Word,
				Xalign = 0.0f,
				Halign = Align.Start,
				HeightRequest = 15,
				MarginBottom = 5,
			};

			var cssProvider = new ThemedCssProvider();
			_disposables.Add( cssProvider );

			cssProvider.ThemeWidget( notAvailableMessageLabel );
			
			_disposables.Add( notAvailableMessageLabel.Localize( "CommonTerms.NotAvailableInDemoModeMessage" ) );
			notAvailableMessageLabel.Visible = true;

			_disposables.Add( notAvailableMessageLabel );

			// The first argument is null; the message and the link are supplied by the update
			// calls that follow.
			ContextHelpButton helpButton = new ContextHelpButton( null, "IconsImages.General_InfoButton_alpha_40x40", "" )
			{
				Halign = Align.Start,
				Valign = Align.Center,
			};

			_disposables.Add( helpButton );
			helpButton.UpdateMessageLabel( "CommonTerms.ForMoreInformationMessage" );
			helpButton.UpdateHyperlink( _vm.AwgHyperlinkId );
			helpButton.Visible = true;

			Grid notAvailableGrid = new Grid
			{
				ColumnSpacing = 5,
				RowSpacing = 0,
				MarginTop = 20,
			};

			// The message sits in column 0 and the help button in column 1, 5 pixels apart.
			notAvailableGrid.Attach( notAvailableMessageLabel, 0, 0, 1, 1 );
			notAvailableGrid.Attach( helpButton, 1, 0, 1, 1 );
			notAvailableGrid.Visible = true;

			_disposables.Add( notAvailableGrid );

			// Uses the child count as the row, like AddSubViewToLastRow; since this runs before
			// any sub-view is added, the notice ends up in row 0.
			Attach( notAvailableGrid, 0, Children.Count(), 1, 1 );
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
