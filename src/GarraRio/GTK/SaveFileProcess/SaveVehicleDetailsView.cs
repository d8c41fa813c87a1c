/*
 * Stacks five parts from top to bottom: an extended vehicle details view, a channel labels header,
 * the channel labels list inside a slider, a notes header and an editable notes box. The
 * constructor builds every widget first and only then wires the notes and channel handlers,
 * because that wiring uses the notes text view the layout creates. The notes text is kept in step
 * in both directions with viewModel.Notes, and each direction skips the write when the text
 * already matches, so an update does not bounce back. The channel list height follows the channel
 * count, and Dispose releases the collected widgets and bindings and unhooks both event handlers.
 */
using System;
using Gtk;
using JetBrains.Annotations;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.SaveFileProcess;
using System.Reactive.Disposables;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.VehicleDetails;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.ChannelOptions;
using GarraRioViews;

namespace GarraRio.GTK.SaveFileProcess
{
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// Save Vehicle Details View
    /// </summary>
    /// <seealso cref="VBox" />
    /// <seealso cref="System.IDisposable" />
    public class SaveVehicleDetailsView : VBox
    {
        /// <summary>
        /// The view locator
        /// </summary>
        [NotNull]
        private readonly IViewLocator viewLocator;

        /// <summary>
        /// The view model
        /// </summary>
        [NotNull]
        private readonly SaveVehicleDetailsViewModel viewModel;

        /// <summary>
        /// The subscriptions
        /// </summary>
        [NotNull]
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        /// <summary>
        /// The channel labels view slider
        /// </summary>
        [NotNull]
        private ThemedSlider channelLabelsViewSlider;

        /// <summary>
        /// The gtk notes text view
        /// </summary>
        [NotNull]
        private TextView gtkNotesTextView;

        /// <summary>
        /// Contains custom styling for this view
        /// </summary>
        private readonly ThemeCssProvider cssProvider;

        /// <summary>
        /// Custom styling for this view
        /// </summary>
        private const string CustomCssClassesTemplate = @"
.bordered_box {
  border: 1px solid {{TextBoxEnabledBorderColor}};
  border-radius: {{$noneCornerRadius}};
  background-color: {{DialogBackgroundColor}};
}

.entry_normal_text > text {
  font-size: {{$mediumFont}};
  font-stretch: ultra-condensed;
  color: {{MainWindowForegroundColor}};
  padding: 1px;
}
.entry_normal_text:selected {
  background-color: {{TextBoxEnabledBorderColor}};
  color: {{CalculatorTextBoxFontColor}};
}
";

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveVehicleDetailsView" /> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public SaveVehicleDetailsView([NotNull] SaveVehicleDetailsViewModel viewModel)
        {
            this.viewModel = viewModel;
            viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
            cssProvider = new ThemeCssProvider(CustomCssClassesTemplate);


            // AddExtVehicleDetailsView must run before AddChannelLabelsView, because the latter
            // subscribes to gtkNotesTextView.Buffer, which the former creates.
            AddExtVehicleDetailsView();
            AddChannelLabelsView();           
        }

        private void AddExtVehicleDetailsView()
        {
            // Without a view locator, this method builds no child views and returns at once.
            if (viewLocator == null)
            {
                return;
            }

            // The view locator is asked for a view for the runtime type of
            // ExtendedVehicleDetailsPropertiesVm, and the result is cast to
            // ExtendedVehicleDetailsPropertiesView so its right margin can be set.
            var extVehicleDetailsView =
                viewLocator.CreateView(viewModel.ExtendedVehicleDetailsPropertiesVm.GetType(),
                    viewModel.ExtendedVehicleDetailsPropertiesVm, true) as ExtendedVehicleDetailsPropertiesView;
            extVehicleDetailsView.MarginRight = 8;
            subscriptions.Add(extVehicleDetailsView);

            // It is packed with expand and fill and 5 pixels of padding, so it shares spare
            // vertical space with the channel labels slider packed after it.
            PackStart(extVehicleDetailsView, true, true, 5);
            CreateChannelContainer();



            channelLabelsViewSlider = new ThemedSlider(true, false, false);
            subscriptions.Add(channelLabelsViewSlider);

            // The slider is sized once here for the starting channel count, and again on each
            // collection change.
            UpdateChannelLabelHeight();

            var channelLabelsView = new ChannelLabelsView(viewModel.ChannelsCollection)
            {
                Valign = Align.Start,
                Halign = Align.Fill,
                Hexpand = true
            };
            subscriptions.Add(channelLabelsView);
            // The channel labels view sits inside the slider, so the height it gets is governed by
            // the HeightRequest that UpdateChannelLabelHeight sets on the slider.
            channelLabelsViewSlider.Add(channelLabelsView);

            PackStart(channelLabelsViewSlider, true, true, 0);
            CreateNotesContainer();

            // The notes box requests a fixed height of 52 and is packed without expand or fill, so
            // extra vertical space goes to the expanding views above it.
            var notesContainer = new ThemedSlider(true, false, true)
            {
                HeightRequest = 52,
                MarginRight = 8,
                Hexpand = false,
                Vexpand = false,
                Halign = Align.Fill
            };
            subscriptions.Add(notesContainer);

            gtkNotesTextView = new TextView
            {
                Editable = true,
                Justification = Justification.Left,
                CursorVisible = true,
                WrapMode = WrapMode.WordChar,
                Hexpand = false,
                Vexpand = false,
                Halign = Align.Fill,
                MarginRight = 5
            };
            // Both classes come from CustomCssClassesTemplate: the container gets the bordered
            // box, and the text view gets the entry text style and its selection colours.
            cssProvider.ThemeWidget(notesContainer, new[] { "bordered_box" });
            cssProvider.ThemeWidget(gtkNotesTextView, "entry_normal_text");

            notesContainer.Add(gtkNotesTextView);

            PackStart(notesContainer, false, false, 5);
        }

        private void AddChannelLabelsView()
        {
            // Changes to the view model's Notes are pushed into the text view, and the attachment
            // is kept in subscriptions so that Dispose detaches it.
            viewModel.AttachMethodUp(() => viewModel.Notes, SetGtkNotesTextView).DisposeWith(subscriptions);
            // This handler is not part of subscriptions, so Dispose removes it explicitly.
            viewModel.ChannelsCollection.CollectionChanged += ChannelsCollection_CollectionChanged;


            // The Changed handler is attached before the buffer gets its first text. That
            // assignment raises Changed, but the handler finds the text equal to viewModel.Notes
            // and writes nothing back.
            gtkNotesTextView.Buffer.Changed += GtkNotesTextView_Buffer_Changed;
            gtkNotesTextView.Buffer.Text = viewModel.Notes;
        }

        #region Event Handlers

        /// <summary>
        /// Handles the Changed event of the gtkNotesTextView_Buffer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void GtkNotesTextView_Buffer_Changed(object sender, EventArgs e)
        {
            if (sender == null)
                return;

            // The text is written back only when it differs, so a buffer change that came from
            // SetGtkNotesTextView does not set Notes to the value it already holds.
            if (gtkNotesTextView.Buffer.Text != viewModel.Notes)
                viewModel.Notes = gtkNotesTextView.Buffer.Text;
        }

        /// <summary>
        /// Sets the GTK notes text view.
        /// </summary>
        /// <param name="text">The text.</param>
        private void SetGtkNotesTextView(string text)
        {
            // A null Notes leaves the current text in place rather than clearing the buffer.
            if (text == null)
                return;

            // Comparing first avoids replacing an identical buffer, which would raise Changed
            // again for no change.
            if (gtkNotesTextView.Buffer.Text != text)
                gtkNotesTextView.Buffer.Text = text;
        }

        /// <summary>
        /// Handles the CollectionChanged event of the ChannelsCollection control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="global::System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void ChannelsCollection_CollectionChanged(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateChannelLabelHeight();
        }
        #endregion

        /// <summary>
        /// Creates the container for the channel labels
        /// </summary>
        private void CreateChannelContainer()
        {
            // The header label is wrapped in a 140 by 15 FixedBox and packed without expansion, so
            // the header keeps a fixed size above the channel list.
            var channelHeader = new Label { Halign = Align.Start, Valign = Align.Center };
            cssProvider.ThemeWidget(channelHeader, "velbebex_medium_font_size");
            subscriptions.Add(channelHeader.Localize(@"ChannelLabels.ChannelLabelsToolWindowTitle"));

            var container = new FixedBox(true, true)
            {
                Halign = Align.Start,
                Valign = Align.Center,
                HeightRequest = 15,
                WidthRequest = 140
            };
            subscriptions.Add(container);

            container.Add(channelHeader);

            PackStart(container, false, false, 5);
        }

        /// <summary>
        /// Creates the notes contatiner header
        /// </summary>
        private void CreateNotesContainer()
        {
            // This follows the same fixed-size header pattern as CreateChannelContainer, but it is
            // packed with no padding.
            var notesHeader = new Label { Halign = Align.Start, Valign = Align.Center };
            cssProvider.ThemeWidget(notesHeader, "velbebex_medium_font_size");
            subscriptions.Add(notesHeader.Localize(@"Toolbars.Notes.Label"));

            var notesContainer = new FixedBox(true, true)
            {
                Halign = Align.Start,
                Valign = Align.Center,
                HeightRequest = 15,
                WidthRequest = 140
            };
            subscriptions.Add(notesContainer);

            notesContainer.Add(notesHeader);

            PackStart(notesContainer, false, false, 0);
        }

        /// <summary>
        /// Each channel row gets 27 pixels, and at most 4 rows are counted. For example, 3 channels
        /// give 3 × 27 = 81, 6 channels give 4 × 27 = 108, and an empty collection gives a height
        /// request of 0.
        /// </summary>
        private void UpdateChannelLabelHeight()
        {
            const int channelLabelHeight = 27;

            const int maxLabelsWithoutScroll = 4;

            int numLabels = viewModel.ChannelsCollection.Count;

            int numLabelsDisplayed = (numLabels <= maxLabelsWithoutScroll) ? numLabels : maxLabelsWithoutScroll;

            channelLabelsViewSlider.HeightRequest = channelLabelHeight * numLabelsDisplayed;
        }

        #region IDisposable Method Overrides
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscriptions.Dispose();
                // Unhooking the buffer and collection handlers stops either source from calling
                // into this view after it is disposed.
                gtkNotesTextView.Buffer.Changed -= GtkNotesTextView_Buffer_Changed;
                viewModel.ChannelsCollection.CollectionChanged -= ChannelsCollection_CollectionChanged;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
