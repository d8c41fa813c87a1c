/*
 * Shows one recent file as a themed grid button holding a 96-pixel icon above its file name, and
 * ties the button to the view model's load command. The constructor builds and lays out the
 * controls first, then binds the view model, because the icon binding writes into the image
 * created there. The icon is redrawn whenever the view model's Icon changes. The text box, the
 * image and both subscriptions are kept in one composite that is disposed with the view.
 */
using Gtk;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Dialogs.File.RecentFiles;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Dialogs.RecentFiles
{
    /// <summary>
    /// Gives RecentFileItemViewModel a View, that when clicked, will load
    /// </summary>
    public class RecentFileItemView : ThemedGridButton
    {
        /// <summary>
        /// Edge length of the square icon, and also the width of the text box and of the spacer
        /// under the icon, so all three line up.
        /// </summary>
        private const int IconSize = 96;

        private readonly RecentFileItemViewModel viewModel;

        private FixedSizedTextBox fileNameTextBox;
        private Image iconImage;

        /// <summary>
        /// Holds the child controls and the binding subscriptions; it is disposed only from
        /// Dispose(true).
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// Initializes a new instance of the <see cref="RecentFileItemView"/> class.
        /// </summary>
        /// <param name="vm">The recent file item to show.</param>
        public RecentFileItemView(RecentFileItemViewModel vm)
            : base(false, Align.Center, Align.Center)
        {
            viewModel = vm;
            // UpdateIcon writes into iconImage, so the controls must exist before SetupBindings
            // subscribes to Icon changes.
            CreateControls();
            SetupBindings();
        }

        /// <summary>
        /// Creates the controls.
        /// </summary>
        private void CreateControls()
        {
            Visible = true;
            // 106 is the sum of the grid's column widths: 2 + 3 + 96 + 3 + 2 for the four spacer
            // columns and the icon column.
            WidthRequest = 106;
            Hexpand = false;
            Vexpand = true;
            Valign = Align.Fill;
            Halign = Align.Center;

            // Equal minimum and maximum font sizes keep the name at the small font size. Character
            // wrapping lets long names without spaces break across lines, up to a height of 50.
            fileNameTextBox = new FixedSizedTextBox
            {
                MultiLine = true,
                Hexpand = false,
                Vexpand = true,
                Halign = Align.Center,
                Valign = Align.Fill,
                Justify = Justification.Center,
                Xalign = 0.5f,
                Yalign = 0f,
                WidthRequest = IconSize,
                HeightRequest = 24,
                MaxFontSize = FontSizeVariables.SmallFontSize,
                MinFontSize = FontSizeVariables.SmallFontSize,
                MaxHeight = 50,
                MaxWidth = IconSize,
                LineWrapMode = Pango.WrapMode.Char,
                ContentText = viewModel.FileName
            };
            disposables.Add(fileNameTextBox);

            iconImage = new Image
            {
                WidthRequest = IconSize,
                HeightRequest = IconSize
            };
            disposables.Add(iconImage);

            // Called once with the current icon so the image has content before the binding
            // reports any change.
            UpdateIcon(viewModel.Icon);
            LayoutControls();
        }

        /// <summary>
        /// Places the icon and the file name in the grid.
        /// </summary>
        private void LayoutControls()
        {
            ContentGrid.Hexpand = false;
            ContentGrid.Valign = Align.Start;
            ContentGrid.Halign = Align.Fill;

            int spacerWidth = 3;

            var topLeftSpacer = new Layout(null, null) { WidthRequest = 2, HeightRequest = 5 };
            Disposable.Add(topLeftSpacer);

            var horizontalSpacer = new Layout(null, null) { WidthRequest = spacerWidth, HeightRequest = 2 };
            Disposable.Add(horizontalSpacer);

            var bottomRightSpacer = new Layout(null, null) { WidthRequest = 2, HeightRequest = 2 };
            Disposable.Add(bottomRightSpacer);

            iconImage.Valign = Align.Center;
            iconImage.Halign = Align.Center;
            fileNameTextBox.Halign = Align.Center;

            // Row 0 holds the top spacers at columns 0 and 1, and the icon sits at column 2, row
            // 1.
            ContentGrid.Attach(topLeftSpacer, 0, 0, 1, 1);
            ContentGrid.Attach(horizontalSpacer, 1, 0, 1, 1);
            ContentGrid.Attach(iconImage, 2, 1, 1, 1);

            // This 96-wide spacer goes directly under the icon, at column 2, row 2, and holds that
            // column at the icon width.
            var iconSpacer = new Layout(null, null) { WidthRequest = IconSize, HeightRequest = 2 };
            Disposable.Add(iconSpacer);

            ContentGrid.AttachNextTo(iconSpacer, iconImage, PositionType.Bottom, 1, 1);
            // The name spans columns 1 to 3 on row 3, which is 3 + 96 + 3 = 102 pixels wide; row 4
            // holds the bottom-right spacers at columns 3 and 4.
            ContentGrid.Attach(fileNameTextBox, 1, 3, 3, 1);
            ContentGrid.Attach(new Layout(null, null) { WidthRequest = spacerWidth, HeightRequest = 2 }, 3, 4, 1, 1);
            ContentGrid.Attach(bottomRightSpacer, 4, 4, 1, 1);

            StyleContext.AddClass(CorneredClass);
            StyleContext.AddClass(NormalClass);
            StyleContext.AddClass("velbebex_small_font_size");

            ShowAll();
        }

        /// <summary>
        /// Binds the icon and the load command.
        /// </summary>
        private void SetupBindings()
        {
            // Re-runs UpdateIcon whenever the view model's Icon changes; both subscriptions are
            // released when the disposables are disposed.
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.Icon, UpdateIcon));
            disposables.Add(this.AttachObserver(viewModel.LoadCommand));
        }

        private void UpdateIcon(IImage icon)
        {
            PixelFormatHelpers.MixToNativeColors(icon);
            // The pixbuf is scaled to exactly 96 by 96 with bilinear filtering, so a source that
            // is not square is stretched to fit.
            var pixbuf = ImageToPixbufConverter.ToPixbuf(icon);
            iconImage.Pixbuf = pixbuf.ScaleSimple(IconSize, IconSize, Gdk.InterpType.Bilinear);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the text box, the image and the subscriptions before the base button is
                // torn down.
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
