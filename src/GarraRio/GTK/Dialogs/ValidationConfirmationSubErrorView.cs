/*
 * Shows one validation message and, beneath it, a nested list of sub-error views created through
 * the view locator for each inner error view model. Only views of this same type are kept, so
 * errors display as a tree. The constructor builds the label and box, adds views for the current
 * InnerErrors, then binds the message and subscribes to collection changes so later adds, removes
 * and resets are mirrored. _subErrorViews maps each inner view model to its view, which lets
 * duplicates be skipped and removals find the right widget.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Dialogs
{
    public class ValidationConfirmationSubErrorView : Grid
    {
        #region Fields 

        private Label _messageLabel;
        private VBox _subErrorsBox;
        private readonly ValidationConfirmationSubErrorViewModel _viewModel;

        /// <summary>
        /// One entry per displayed sub-error, kept in step with the children of _subErrorsBox and
        /// the contents of _subErrorDisposables.
        /// </summary>
        private readonly Dictionary<ValidationConfirmationSubErrorViewModel, ValidationConfirmationSubErrorView> _subErrorViews = new Dictionary<ValidationConfirmationSubErrorViewModel, ValidationConfirmationSubErrorView>( );
        private static readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>( );
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>( );
        private readonly CompositeDisposable _disposables = new CompositeDisposable( );
        /// <summary>
        /// Kept separate from _disposables so sub-error views can be removed or cleared on their
        /// own without touching the label's bindings.
        /// </summary>
        private readonly CompositeDisposable _subErrorDisposables = new CompositeDisposable( );
        #endregion

        #region Constructor
        
        public ValidationConfirmationSubErrorView( ValidationConfirmationSubErrorViewModel vm )
        {
            _viewModel = vm;
            // CreateView adds views for the existing inner errors before BindEvents subscribes, so
            // current items are added once and later changes arrive through OnInnerErrorsChanged.
            CreateView( );
            BindEvents( );

            _viewModel.Invalidate( );
        }
        #endregion
        #region Private Methods
        
        /// <summary>
        /// Creates the view.
        /// </summary>
        void CreateView( )
        {
            _messageLabel = new Label
            {
                Halign = Align.Start,
                Valign = Align.Center,
                Xalign = 0f,
                Justify = Justification.Left,
                LineWrap = true,
                MaxWidthChars = 50,
                LineWrapMode = Pango.WrapMode.Word,
                Selectable = true
            };

            _subErrorsBox = new VBox( false, 0 );

            _disposables.Add( _messageLabel );
            _disposables.Add( _subErrorsBox );

            // The message goes in row 0 and the nested sub-errors in row 1 of a single column.
            Attach( _messageLabel, 0, 0, 1, 1 );
            Attach( _subErrorsBox, 0, 1, 1, 1 );
            
            GenerateSubErrors( );
            ApplyTheme( );
            ShowAll( );
        }
        
        private void ApplyTheme( )
        {
            var themeProvider = new ThemedCssProvider( );
            _disposables.Add( themeProvider );

            themeProvider.ThemeWidget( _messageLabel );
        }

        /// <summary>
        /// Generate the sub errors.
        /// </summary>
        void GenerateSubErrors( )
        {
            foreach ( var subError in _viewModel.InnerErrors )
            {
                AddSubError( subError );
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Binds events to the widget.
        /// </summary>
        void BindEvents( )
        {
            _disposables.Add( _messageLabel.Localize(
                 ( ) => _messageLabel.Text,
                 _viewModel,
                 new Expression<Func<object>>[] { ( ) => _viewModel.Message },
                 args =>
                 {
                     // Message is first tried as a resource key; if the lookup gives null or
                     // whitespace, the raw Message text is used instead. For example, a key with
                     // no resource falls back to its literal text. A fixed prefix is prepended to
                     // either result.
                     var message = _localizer.GetString( _viewModel.Message );
                     return "\\{}" + ( string.IsNullOrWhiteSpace( message ) ? _viewModel.Message : message );
                 } ) );

            _viewModel.InnerErrors.CollectionChanged += OnInnerErrorsChanged;

            // Unsubscribing is deferred until _disposables is disposed, after which collection
            // changes no longer reach this view.
            _disposables.Add( Disposable.Create( ( ) => _viewModel.InnerErrors.CollectionChanged -= OnInnerErrorsChanged ) );
        }

        private void OnInnerErrorsChanged( object a, NotifyCollectionChangedEventArgs ev )
        {
            switch ( ev.Action )
            {
                case NotifyCollectionChangedAction.Add:
                    // NewItems may hold several items; OfType skips any that are not sub-error
                    // view models.
                    foreach ( var item in ev.NewItems.OfType<ValidationConfirmationSubErrorViewModel>( ) )
                    {
                        AddSubError( item );
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach ( var item in ev.OldItems.OfType<ValidationConfirmationSubErrorViewModel>( ) )
                    {
                        RemoveSubError( item );
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset notification drops every sub-error view at once instead of removing
                    // them one by one.
                    ClearSubErrors( );
                    break;
            }
        }

        private void AddSubError( ValidationConfirmationSubErrorViewModel toBeAdded )
        {
            // A view model that is already shown is ignored, so a repeated Add notification does
            // not create a second view.
            if ( _subErrorViews.TryGetValue( toBeAdded, out _ ) )
            {
                return;
            }

            var view = _viewLocator.CreateView( toBeAdded.GetType( ), toBeAdded ) as ValidationConfirmationSubErrorView;

            // The located view must be of this same type; any other result is dropped, and nothing
            // is tracked for that view model.
            if ( view == null )
            {
                return;
            }

            // Each nested level adds 5 pixels of left margin, which indents deeper errors further.
            view.MarginLeft = 5;
            _subErrorViews.Add( toBeAdded, view );
            _subErrorsBox.PackStart( view, true, true, 0 );

            _subErrorDisposables.Add( view );
        }

        private void RemoveSubError( ValidationConfirmationSubErrorViewModel toBeRemoved )
        {
            if ( !_subErrorViews.TryGetValue( toBeRemoved, out ValidationConfirmationSubErrorView view ) )
            {
                return;
            }

            _subErrorViews.Remove( toBeRemoved );
            _subErrorsBox.Remove( view );
            // Rx's CompositeDisposable.Remove disposes the item it removes as well as dropping it.
            _subErrorDisposables.Remove( view );
            view.Dispose( );
        }

        /// <summary>
        /// Removes every child of the box and then empties the map. Rx's CompositeDisposable.Clear
        /// disposes each view it held but leaves the composite usable for later additions.
        /// </summary>
        private void ClearSubErrors( )
        {
            while ( _subErrorsBox.Children.Length != 0 )
            {
                _subErrorsBox.Remove( _subErrorsBox.Children[0] );
            }

            _subErrorViews.Clear( );
            _subErrorDisposables.Clear( );
        }
        #endregion
        #region Overrides 
        #region Destructors
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                // The label, the box and the bindings are released first, then all sub-error
                // views, and then the base grid.
                _disposables.Dispose( );
                _subErrorDisposables.Dispose( );
            }

            base.Dispose( disposing );
        }
        #endregion
        #endregion
    }

}
