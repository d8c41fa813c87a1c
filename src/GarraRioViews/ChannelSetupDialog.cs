/*
 * Builds a non-resizable modal question dialog for channel setup. It has an icon and message on
 * top, a header row and one view per channel item in the middle, sample-rate and buffer-memory
 * messages below, and Yes/No buttons at the bottom. Texts, the icon and the title are bound
 * through Localize, and the bindings and owned widgets are gathered in one CompositeDisposable.
 * Yes and No run the matching view-model command and then dispose the dialog. The first dialog
 * response of any kind runs Cancel before the base handling. The constructor builds the layout
 * before binding, because the bindings target the widgets it creates.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Linq.Expressions;

using Gtk;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.ViewLocation;

using Velbebex.Helpers.Messaging;
using Velbebex.Common.Types.Messaging;
using MessageType = Velbebex.Common.Types.Messaging.MessageType;
using Velbebex.ViewModels.Dialogs.ChannelSetup;

using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.Dialogs;

namespace GarraRioViews
{
    internal sealed class ChannelSetupDialog : GarraRio.GTK.DialogService.DialogView
    {
        private readonly ChannelSetupViewModel _viewModel;
        private readonly CompositeDisposable _disposables = new();
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private static readonly Localizer _converter = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
        private Gtk.Label _messageLabel;
        private Gtk.Image _image;
        private Label _fastSampleRateLabel;
        private Label _bufferMemoryLabel;
        private FixedButton _yesButton;
        private FixedButton _noButton;
        /// <summary>
        /// Set on the first response so that Cancel runs at most once per dialog instance.
        /// </summary>
        private bool _canceled;

        public ChannelSetupDialog(ChannelSetupViewModel viewModel, Gtk.Window parent)
        {
            _viewModel = viewModel;
            _canceled = false;

            TransientFor = parent;
            Title = _converter.GetString(_viewModel.DialogHeader);

            InitializeComponent();
            InitializeControls();
        }

        /// <summary>
        /// The Yes/No box is packed at the end of outerBox, so it sits last. Each channel item gets
        /// a view from the view locator, placed between the header row and the sample-rate message.
        /// </summary>
        private void InitializeComponent()
        {
            var topBox = new HBox(false, 0) { Valign = Align.Center };
            var bottomBox = new HBox(false, 0) { Halign = Align.Center, Valign = Align.Center };
            var messageBox = new VBox(false, 0) { Valign = Align.Center };
            var outerBox = new VBox(false, 0) { Valign = Align.End };

            _messageLabel = new Label
            {
                Halign = Align.Start,
                Valign = Align.Center,
                Justify = Justification.Center,
                LineWrapMode = Pango.WrapMode.Word,
                LineWrap = true,
                Selectable = true
            };

            _image = new Image();

            _fastSampleRateLabel = new Label()
            {
                Halign = Align.Start,
                Valign = Align.Center,
                Justify = Justification.Center,
                LineWrapMode = Pango.WrapMode.Word,
                LineWrap = true,
                Selectable = true,
                MarginTop = 20,
                MarginLeft = 5
            };

            _bufferMemoryLabel = new Label()
            {
                Halign = Align.Start,
                Valign = Align.Center,
                Justify = Justification.Center,
                LineWrapMode = Pango.WrapMode.Word,
                LineWrap = true,
                Selectable = true,
                MarginLeft = 5
            };

            _yesButton = new FixedButton(true, true)
            {
                WidthRequest = 80,
                HeightRequest = 30,
                MarginRight = 5
            };

            _disposables.Add(_yesButton);

            _noButton = new FixedButton(true, true)
            {
                WidthRequest = 80,
                HeightRequest = 30,
                MarginLeft = 5
            };

            _disposables.Add(_noButton);

            var headerBox = new HBox();
            
            headerBox.SetSizeRequest(40, -1);

            var channelHeader = new Label
            {
                Xalign = 0,
                WidthRequest = 80
            };

            _disposables.Add(channelHeader);
            _disposables.Add(channelHeader.Localize("Channel.ChannelSetupChannelHeader"));

            var minRangeHeader = new Label
            {
                Xalign = 0,
                WidthRequest = 80
            };

            _disposables.Add(minRangeHeader);
            _disposables.Add(minRangeHeader.Localize("Channel.ChannelSetupMinRangeHeader"));

            var maxRangeHeader = new Label
            {
                Xalign = 0,
                WidthRequest = 80
            };

            _disposables.Add(maxRangeHeader);
            _disposables.Add(maxRangeHeader.Localize("Channel.ChannelSetupMaxRangeHeader"));

            var probeHeader = new Label
            {
                Xalign = 0
            };

            _disposables.Add(probeHeader);
            _disposables.Add(probeHeader.Localize("Channel.ChannelSetupProbeHeader"));

            headerBox.PackStart(channelHeader, false, false, 5);
            headerBox.PackStart(minRangeHeader, false, false, 5);
            headerBox.PackStart(maxRangeHeader, false, false, 5);
            headerBox.PackStart(probeHeader, false, false, 5);

            topBox.PackStart(_image, false, false, 5);
            topBox.PackEnd(_messageLabel, true, true, 5);
            
            messageBox.PackStart(headerBox, false, false, 5);

            foreach (var channelItem in _viewModel.ChannelItems)
            {
                var channelView = _viewLocator.CreateView(channelItem) as ChannelItemView;
                messageBox.PackStart(channelView, true, true, 5);
                _disposables.Add(channelView);
            }

            messageBox.PackStart(_fastSampleRateLabel, true, true, 5);
            messageBox.PackEnd(_bufferMemoryLabel, true, true, 5);

            bottomBox.PackStart(_yesButton, false, false, 5);
            bottomBox.PackStart(_noButton, false, false, 5);

            outerBox.PackStart(topBox, false, false, 5);
            outerBox.PackStart(messageBox, false, false, 5);
            outerBox.PackEnd(bottomBox, false, false, 5);

            // add outer box to dialog content area
            ContentArea.PackStart(outerBox, true, true, 5);

            Resizable = false;

            // bind dialog and controls to colour theme
            using (var widgetCssProvider = new ThemedCssProvider())
            {
                widgetCssProvider.ThemeWidget(this);
            }

            // show all child controls
            ShowAll();
        }

        /// <summary>
        /// Each Localize call returns a disposable that is kept so the binding is released together
        /// with the dialog.
        /// </summary>
        private void InitializeControls()
        {
            // bind controls to localized messages
            _disposables.Add(_messageLabel.Localize(_viewModel.Message));

            _disposables.Add(_yesButton.Localize("CommonTerms.Yes"));
            _disposables.Add(_noButton.Localize("CommonTerms.No"));

            _yesButton.Clicked += OnYesButtonClicked;
            _noButton.Clicked += OnNoButtonClicked;

            // The icon uses the image resource for the Question message type, sized 40 by 40.
            _disposables.Add(_image.Localize(ModalMessageLocalisations.ToImageResourceString(MessageType.Question),40, 40));

            _disposables.Add(_fastSampleRateLabel.Localize(_viewModel.SampleRateMessage));

            _disposables.Add(_bufferMemoryLabel.Localize(_viewModel.TimebaseMessage));

            // bind dialog title to localized message
            _disposables.Add(this.Localize(() => Title, _viewModel.DialogHeader));
        }

        private void OnYesButtonClicked(object sender, EventArgs e)
        {
            _viewModel.Yes.Execute(null);
            // This goes through Dispose(bool), which unhooks both click handlers and releases the
            // collected bindings and widgets.
            Dispose();
        }

        private void OnNoButtonClicked(object sender, EventArgs e)
        {
            _viewModel.No.Execute(null);
            Dispose();
        }

        /// <summary>
        /// Cancel runs for whatever response id arrives first; the flag stops a later response from
        /// running it again.
        /// </summary>
        protected override void OnResponse(ResponseType response_id)
        {
            if (!_canceled)
            {
                _canceled = true;
                _viewModel.Cancel.Execute(null);
            }

            base.OnResponse(response_id);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handlers are removed before the composite disposes the buttons they are
                // attached to.
                _yesButton.Clicked -= OnYesButtonClicked;
                _noButton.Clicked -= OnNoButtonClicked;

                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
