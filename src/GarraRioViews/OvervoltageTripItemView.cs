using Gtk;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Dialogs.Overvoltage;
using Velbebex.Services.Extensions;
using Velbebex.Services.Themes;
using GarraRio.GTK.Controls.Themed;
using System.Reactive.Disposables;

namespace GarraRioViews
{
    /// <summary>
    /// One row of the overvoltage list: the channel's name in the channel's colour, followed by a
    /// 28×28 icon. A tripped channel gets a warning triangle, and any other channel gets a
    /// connector image with a fixed colour. The icon and its localization subscription are disposed
    /// with the row.
    /// </summary>
    internal sealed class OvervoltageTripItemView : EventBox
    {
        #region Fields

        private const string connectorImage = "IconsImages.ConnectDevice_CurrentDevice_alpha_120x120";
        private const string warningImage = "CommonTerms.YellowWarningTriangle";

        private readonly ChannelOvervoltageTripItemViewModel viewModel;
        /// <summary>
        /// Given as PredeterminedColor to the connector image shown for channels that are not
        /// tripped.
        /// </summary>
        private readonly Color resetConnectorColor = ((ThemeArgs)160).ToResourcedHTMLColour();
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        #endregion Fields

        #region Constructors

        public OvervoltageTripItemView(ChannelOvervoltageTripItemViewModel viewModel)
        {
            this.viewModel = viewModel;
            Initialize();
        }

        #endregion Constructors

        #region Initialize

        private void Initialize()
        {
            var table = new Grid() { ColumnHomogeneous = false };
            Widget channelLabel = CreateChannelLabel();
            // The view model's trip state, read once here, decides which icon is built. A later
            // change does not swap the icon.
            Widget resolutionHint = viewModel.IsTripped ? CreateTrippedHint() : CreateResetHint();

            table.Attach(channelLabel, 0, 0, 1, 1);
            table.Attach(resolutionHint, 1, 0, 1, 1);
            // Only the icon is kept for disposal. The label is not added.
            disposables.Add(resolutionHint);
            Add(table);
        }

        #endregion Initialize

        #region Creation Methods

        private Widget CreateChannelLabel()
        {
            var label = new Label(viewModel.Name)
            {
                Halign = Align.End,
                Valign = Align.Center,
                HeightRequest = 28,
                WidthRequest = 25,
                MarginRight = 70
            };

            // In this interpolated verbatim string, doubled braces produce literal CSS braces. The
            // colour and the 28 font size are inserted as values.
            var template = $@"
.channel {{
  color: {ColorExtensions.ToCssString(viewModel.Colour)};
  font-size: {28};
}}";

            using (var gtkStyling = new ThemeCssProvider(template, null))
            {
                gtkStyling.ThemeWidget(label, new[] { "channel" }, false);
            }
            return label;
        }

        private Widget CreateTrippedHint()
        {
            var image = new Image() { Halign = Align.Start, Valign = Align.Center };
            // The image follows the warning resource through localization at 28×28. The
            // subscription is disposed with the row.
            disposables.Add(image.Localize(warningImage, 28, 28));
            return image;
        }

        private Widget CreateResetHint() => new ThemedImage(connectorImage, false, 28, 28) { Halign = Align.Start, Valign = Align.Center, PredeterminedColor = resetConnectorColor };

        #endregion Creation Methods


        #region Overrides

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Overrides

    }
}
