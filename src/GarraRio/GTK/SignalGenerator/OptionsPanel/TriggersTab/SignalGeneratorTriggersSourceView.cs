/*
 * Builds the trigger-source selector: a toolbar row with a localized caption and a context-help
 * info button, and below it a horizontal multi-state row of buttons bound to the view model's
 * CurrentChoice and AvailableChoices. The info button's visibility starts from ShowInfoButton and
 * is kept in step by the callback that SetBindings attaches. InitializeComponents must therefore
 * run first, so that _infoButton exists. The choice row's Sensitive state follows Available, and
 * the column span of its container is fixed at construction from the number of choices. Controls,
 * the CSS provider and binding handles go into one CompositeDisposable released by Dispose.
 */
using System;
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Gdk;
using Gtk;

namespace GarraRio.GTK.SignalGenerator.OptionsPanel.TriggersTab
{
    public class SignalGeneratorTriggersSourceView : Grid
    {
        private const string cCaptionText = "SigGen.TriggerSourceLabel";

        private readonly SignalGeneratorTriggersSourceViewModel _vm;
        
        /// <summary>
        /// Kept as a field because the ShowInfoButton callback changes its visibility after
        /// construction.
        /// </summary>
        private ContextHelpButton _infoButton;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public SignalGeneratorTriggersSourceView( SignalGeneratorTriggersSourceViewModel vm )
        {
            _vm = vm;

            InitializeComponents();
            SetBindings();

            _vm.Invalidate();
        }

        private void InitializeComponents()
        {
            var caption = new Label();
            _disposables.Add( caption.Localize( cCaptionText ) );

            _infoButton = new ContextHelpButton( "SigGen.TriggerSourceInfo", "IconsImages.General_InfoButton_alpha_40x40", "" )
            {
                Visible = _vm.ShowInfoButton
            };
            
            _disposables.Add( _infoButton );

            var cssProvider = new ThemedCssProvider();
            _disposables.Add( cssProvider );
            
            cssProvider.ThemeWidget( caption );

            var toolbar = new HBox
            {
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5
            };

            // The caption and the info button are packed in order, neither expanding nor filling,
            // and the button gets 8 pixels of padding.
            toolbar.PackStart( caption, false, false, 0 );
            toolbar.PackStart( _infoButton, false, false, 8 );
            toolbar.PackStart( new HBox(), false, false, 0 );

            // Add the button choices.
            var choices = new MultiStateListRow<SignalGeneratorTriggersSourceViewModel>( _vm,
                                                                                         vm => vm.CurrentChoice,
                                                                                         vm => vm.AvailableChoices,
                                                                                         "{}{item}",
                                                                                         null,
                                                                                         MultiStateListOrientation.Horizontal,
                                                                                         null,
                                                                                         true,
                                                                                         3,
                                                                                         -1,
                                                                                         20,
                                                                                         true,
                                                                                         true,
                                                                                         0 );
            _disposables.Add( choices );

            // The choice row is placed in a FixedBox held at 190 pixels wide, aligned to the
            // top-left and not expanding in either direction.
            var sourceViewChoices = new FixedBox( true, false )
            {
                Child = choices,
                Valign = Align.Start,
                Vexpand = false,
                Halign = Align.Start,
                Hexpand = false,
                WidthRequest = 190
            };

            _disposables.Add( sourceViewChoices );

            // Computed once from the choice count at construction, so later changes to
            // AvailableChoices do not alter the span.
            int maxButtonRowCount = CalculateMaximumVisibleNumberOfRows( _vm.AvailableChoices.Count );

            _disposables.Add( choices.AttachPropertyUp( _vm, () => Sensitive, () => _vm.Available ) );
            Attach( toolbar, 0, 0, 3, 1 );
            // The toolbar spans three columns in row 0, and the choice box spans maxButtonRowCount
            // columns in row 1, which is always between one and three.
            Attach( sourceViewChoices, 0, 1, maxButtonRowCount, 1 );
        }
        
        private void SetBindings()
        {
            _disposables.Add( this.AttachMethodUp( _vm, () => _vm.ShowInfoButton, ShowInfoButton ) );
        }
        
        private void ShowInfoButton( bool showInfoButton )
        {
            _infoButton.Visible = showInfoButton;
        }
        
        /// <summary>
        /// Clamps the button count into the range 1 to 3. For example, 0 gives 1, 2 gives 2 and 5
        /// gives 3, so an empty choice list still reserves one column.
        /// </summary>
        private static int CalculateMaximumVisibleNumberOfRows( int buttonCount )
        {
            // AWG triggers required up to three buttons per row.
            const int cMaxVisibleNumberOfRows = 3;
            return Math.Min( Math.Max( 1, buttonCount ), cMaxVisibleNumberOfRows );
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
