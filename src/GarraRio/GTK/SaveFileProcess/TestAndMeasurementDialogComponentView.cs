using System;
using Gdk;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.SaveFileProcess;
using System.Reactive.Disposables;
using GarraRio.GTK.Helpers.Theme;

using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.GTK;
using GarraRioViews;

namespace GarraRio.GTK.SaveFileProcess
{
    /// <summary>
    /// Test and Measurement Dialog Component
    /// </summary>
    /// <seealso cref="Grid" />
    #pragma warning disable 0067
    public class TestAndMeasurementDialogComponentView : Grid
    #pragma warning restore 0067
    {
        /// <summary>
        /// The view model
        /// </summary>
        private readonly TestAndMeasurementDialogComponentViewModel viewModel;

        /// <summary>
        /// The message
        /// </summary>
        private Label gtkMessage;

        /// <summary>
        /// The gtk notes container
        /// </summary>
        private ThemedSlider gtkNotesContainer;

        /// <summary>
        /// The gtk notes text view
        /// </summary>
        private TextView gtkNotesTextView;

        /// <summary>
        /// The theme provider
        /// </summary>
        private ThemeCssProvider themeProvider;

        /// <summary>
        /// The subscriptions
        /// </summary>
        private readonly CompositeDisposable subscriptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestAndMeasurementDialogComponentView" /> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public TestAndMeasurementDialogComponentView(TestAndMeasurementDialogComponentViewModel viewModel)
        {
            // Layout runs before bindings because SetBindings and SetTheming use the widgets
            // SetLayout creates.
            this.viewModel = viewModel;

            subscriptions = new CompositeDisposable();

            SetLayout();

            SetBindings();
            SetTheming();

            // Called last so the view model refreshes only once all bindings are attached.
            this.viewModel.Invalidate();
        }

        /// <summary>
        /// Sets the bindings.
        /// </summary>
        void SetBindings()
        {
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.Notes, SetNotes));

            gtkNotesTextView.Buffer.Changed += Buffer_Changed;

            gtkNotesTextView.Buffer.Text = viewModel.Notes;
        }

        /// <summary>
        /// Sets the layout.
        /// </summary>
        void SetLayout()
        {
            Halign = Align.Fill;
            Valign = Align.Fill;

            Hexpand = true;
            Vexpand = true;

            MarginTop = 10;
            MarginLeft = 10;
            MarginRight = 10;

            SetTestAndMeasurementImageContainer();
            SetNotesContainer();
        }

        /// <summary>
        /// Sets the test and measurement image container.
        /// </summary>
        void SetTestAndMeasurementImageContainer()
        {
            // The preview is scaled to exactly 600 by 450, stretching images whose aspect ratio
            // differs.
            const int imageContainerWidth = 600;
            const int imageContainerHeight = 450;

            // This box contains the image and is hard coded in size so that it can not be affected by other containers
            var gtkImageContainer = new HBox
            {
                HeightRequest = imageContainerHeight,
                WidthRequest = imageContainerWidth,
                Halign = Align.Fill,
                Valign = Align.Fill
            };

            // The unscaled pixbuf is disposed once the scaled copy exists; only the scaled copy is
            // kept by the Image.
            using (var tempPixBuf = ImageToPixbufConverter.ToPixbuf(viewModel.Image))
            {
                var scaledPixBuf = tempPixBuf.ScaleSimple(imageContainerWidth, imageContainerHeight, InterpType.Bilinear);
                var gtkTestAndMeasurementImage = new Image(scaledPixBuf);

                gtkImageContainer.Add(gtkTestAndMeasurementImage);
            }

            // Add image container to this grid
            Attach(gtkImageContainer, 0, 0, 1, 1);
        }

        /// <summary>
        /// Sets the notes container.
        /// </summary>
        void SetNotesContainer()
        {
            gtkMessage = new Label
            {
                Halign = Align.Start,
                HeightRequest = 15,
                MarginTop = 5,
                MarginBottom = 5
            };
            subscriptions.Add(gtkMessage.Localize("Toolbars.Notes.Label"));

            const int notesMaxHeight = 52;
            const int messageContainerMargin = 5;

            gtkNotesContainer = new ThemedSlider(true, false, true)
            {
                MarginTop = messageContainerMargin,
                HeightRequest = notesMaxHeight,
                MarginBottom = messageContainerMargin
            };
            subscriptions.Add(gtkNotesContainer);

            gtkNotesTextView = new TextView()
            {
                Editable = true,
                Justification = Justification.Left,
                CursorVisible = true,
                WrapMode = WrapMode.WordChar,
                Hexpand = true
            };
            gtkNotesContainer.Add(gtkNotesTextView);

            // Add notes to this grid
            Attach(gtkMessage, 0, 1, 1, 1);
            Attach(gtkNotesContainer, 0, 2, 1, 1);
        }

        /// <summary>
        /// Handles the Changed event of the Buffer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Buffer_Changed(object sender, EventArgs args)
        {
            // Ignores buffer edits that already match Notes, breaking the two-way update loop.
            if (sender == null || gtkNotesTextView.Buffer.Text == viewModel.Notes)
            {
                return;
            }

            viewModel.Notes = gtkNotesTextView.Buffer.Text;
        }

        /// <summary>
        /// Sets the notes.
        /// </summary>
        /// <param name="text">The text.</param>
        private void SetNotes(string text)
        {
            // Null from the view model leaves the current text in place instead of clearing it.
            if (text == null || gtkNotesTextView.Buffer.Text == text)
            {
                return;
            }

            gtkNotesTextView.Buffer.Text = text;
        }

        /// <summary>
        /// Sets the theming.
        /// </summary>
        void SetTheming()
        {
            const string cssClasses = @"
.bordered_box {
  border: 1px solid {{TextBoxEnabledBorderColor}};
  border-radius: {{$noneCornerRadius}};
  background-color: {{DialogBackgroundColor}};
}

.entry_normal_text > text {
  font-size: {{$mediumFont}};
  font-stretch: ultra-condensed;
  color: {{MainWindowForegroundColor}};
  padding: 1
}
.entry_normal_text:selected {
  background-color: {{TextBoxEnabledBorderColor}};
  color: {{CalculatorTextBoxFontColor}};
}
";
            // Provider is kept in subscriptions so its styling is released with the view.
            themeProvider = new ThemeCssProvider(cssClasses);

            subscriptions.Add(themeProvider);

            themeProvider.ThemeWidget(gtkNotesContainer, new[] { "bordered_box" });
            themeProvider.ThemeWidget(gtkNotesTextView, "entry_normal_text");
            themeProvider.ThemeWidget(gtkMessage, "velbebex_medium_font_size");

            // Called after theming so every child widget is shown with its classes applied.
            ShowAll();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscriptions.Dispose();

                gtkNotesTextView.Buffer.Changed -= Buffer_Changed;
            }

            base.Dispose(disposing);
        }
    }
}
