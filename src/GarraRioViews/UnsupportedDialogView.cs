/*
 * Shows a lightbox with an image from the localized resources, the view model's title and content
 * text, and an OK button that runs the view model's CloseCommand. CreateView builds the widgets
 * and must run before BindEvents, which localizes the button it creates and subscribes to it.
 * Disposing releases the button, its label binding and the theme provider after the base lightbox
 * is disposed.
 */
using Gtk;
using System;
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Resources;
using GarraRio.GTK.DialogService;
using Velbebex.ViewModels.Dialogs;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRioViews
{
    /// <summary>
    /// Class to view for <see cref="Velbebex.ViewModels.Dialogs.UnsupportedViewModel"/> contents.
    /// </summary>
    internal sealed class UnsupportedDialogView : LightBoxView
    {
        #region Fields
        private readonly UnsupportedViewModel _viewModel;
        private FixedButton _closeButton;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnsupportedDialogView" /> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public UnsupportedDialogView(UnsupportedViewModel vm) : base(vm)
        {
            _viewModel = vm;
            CreateView();
            BindEvents();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates the view.
        /// </summary>
        private void CreateView()
        {
            var unsupportedGrid = new Grid
            {
                Margin = 5,
                Name = "Unsupported"
            };

            var aboutImage = new Image();
            // The image is set only when the resource is a byte array; otherwise the Image widget
            // stays empty but still occupies row 0.
            if (_localizer.GetObject("CommonTerms.AboutImage") is byte[] img)
            {
                aboutImage.Pixbuf = new Gdk.Pixbuf(img);
            }

            var lblContent = new Label(_viewModel.Content)
            {
                MarginTop = 10,
                MarginBottom = 10,
                Justify = Justification.Center,
                Selectable = true,
                Name = "Content"
            };

            // The initial text is replaced by the OK resource in BindEvents.
            _closeButton = new FixedButton("close", true, true)
            {
                WidthRequest = 100,
                HeightRequest = 25,
                Halign = Align.End,
                Name = "CloseButton"
            };
            _closeButton.DisposeWith(_disposables);

            unsupportedGrid.Attach(aboutImage, 0, 0, 2, 1);
            // Row 1 is left empty. The close button sits in the right of two columns and aligns to
            // its end, which places it at the bottom right.
            unsupportedGrid.Attach(lblContent, 0, 2, 2, 1);
            unsupportedGrid.Attach(_closeButton, 1, 3, 1, 1);

            Content.Add(unsupportedGrid);
            Title.Text = _viewModel.Title;

            var themeProvider = new ThemeCssProvider(LightboxContentStyle, null);
            // Only the content container gets the abv_lightbox_content class, whose style sets its
            // bottom corner radii.
            themeProvider.ThemeWidget(Content, "abv_lightbox_content");
            themeProvider.DisposeWith(_disposables);
        }
        #endregion Private Methods
        #region Events
        private void BindEvents()
        {
            _closeButton.Localize("CommonTerms.OK")
                .DisposeWith(_disposables);
            _closeButton.Clicked += OnCloseClicked;
        }
        private void OnCloseClicked(object o, EventArgs e)
        {
            _viewModel.CloseCommand.Execute(null);
        }
        #endregion Events

        #region Overrides

        #region Destructors
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The base lightbox is disposed before the button, its binding and the theme provider.
            base.Dispose(disposing);
            if (disposing)
            {
                _disposables.Dispose();
            }
        }
        #endregion
        #endregion
        #region Styles

        private const string LightboxContentStyle = @"
.abv_lightbox_content {
  border-bottom-left-radius: {{$largeCornerRadius}};
  border-bottom-right-radius: {{$largeCornerRadius}};
}
";
        #endregion
        /// <summary>
        /// Static, so it is resolved from the IoC container before CreateView first reads it.
        /// </summary>
        private static readonly Localizer _localizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>();
    }
}
