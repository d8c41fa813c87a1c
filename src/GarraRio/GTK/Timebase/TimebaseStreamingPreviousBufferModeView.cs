/*
 * Shows a titled Off/On button pair that sets the previous-buffer mode through the view model's
 * Disable and Enable members. The constructor builds the widgets before wiring the bindings,
 * because the bindings refer to those widgets. The button panel's Sensitive starts from
 * IsAvailable and then follows it through OnSensetiveChanged. Every widget, theme provider and
 * binding handle goes into one CompositeDisposable, which Dispose releases with the view.
 */
using System.Linq.Expressions;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Timebase;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Timebase
{
    public class TimebaseStreamingPreviousBufferModeView : Grid
    {
        private readonly TimebaseStreamingPreviousBufferModeViewModel _viewModel;
        /// <summary>
        /// Owns every disposable this view creates, and they are released together in the managed
        /// branch of Dispose.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private ButtonPanel<TimebaseStreamingPreviousBufferModeViewModel> _previousBufferModeButtonGroup;
        private Label _titleLabel;

        public TimebaseStreamingPreviousBufferModeView(TimebaseStreamingPreviousBufferModeViewModel vm)
        {
            _viewModel = vm;
            InitializeComponents();
            InitializeBindings();
        }

        private void InitializeComponents()
        {
            #region Main Grid properties

            Hexpand = true;
            Vexpand = true;
            Valign = Align.Fill;
            Halign = Align.Fill;
            MarginTop = 10;
            // With homogeneous columns and the title spanning three of them, the two-column button
            // panel gets two of three equal columns, about two thirds of the width.
            ColumnHomogeneous = true;

            #endregion

            #region Title

            _titleLabel = new Label
            {
                HeightRequest = 15,
                Halign = Align.Start,
                Valign = Align.End
            };
            _disposables.Add(_titleLabel);

            #endregion

            #region button group Off / On
            _previousBufferModeButtonGroup = new ButtonPanel<TimebaseStreamingPreviousBufferModeViewModel>(_viewModel)
            {
                MarginTop = 5,
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                HeightRequest = 22,
                ColumnHomogeneous = true,
                Sensitive = _viewModel.IsAvailable
            };

            _disposables.Add(_previousBufferModeButtonGroup);

            // Buttons are added in order, Off first and then On. Each takes a view model member to
            // run and a boolean view model property. The two calls also differ in the text key and
            // in the fifth and sixth arguments. The height of 22 matches the panel's own request.
            _previousBufferModeButtonGroup
                .CreateButton(_viewModel.Disable, vm => vm.IsDisabled, "CommonTerms.Off", -1, true, false, -1, -1, false, true)
                .HeightRequest = 22;

            _previousBufferModeButtonGroup
                .CreateButton(_viewModel.Enable, vm => vm.IsEnabled, "CommonTerms.On", -1, false, true, -1, -1, false, true)
                .HeightRequest = 22;
            #endregion

            // Row 0 holds the title across three columns, and row 1 holds the buttons across the
            // first two.
            Attach(_titleLabel, 0, 0, 3, 1);

            Attach(_previousBufferModeButtonGroup, 0, 1, 2, 1);

            //themes
            SetupThemeBindings();
        }

        private void SetupThemeBindings()
        {
            var whiteTextThemedProvider = new ThemedCssProvider();
            _disposables.Add(whiteTextThemedProvider);

            // The provider is kept in _disposables, so it is released with the view and not at the
            // end of this method.
            whiteTextThemedProvider.ThemeWidget(_titleLabel);
        }

        private void InitializeBindings()
        {
            _disposables.Add(_titleLabel.Localize("Timebase.Streaming.PreviousBuffer"));

            // The returned handle is disposed with the view. Until then, each IsAvailable change
            // reaches OnSensetiveChanged with the new value.
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.IsAvailable, OnSensetiveChanged));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
        private void OnSensetiveChanged(bool isAvailable)
        {      
            _previousBufferModeButtonGroup.Sensitive = isAvailable;
        }
    }
}
