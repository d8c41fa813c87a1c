/*
 * Provides the common frame for options panels: a themed title bar holding a label, a fixed-size
 * text box for extra content text and an optional beta icon, then an optional thin channel-colour
 * bar, then an event box that holds the panel's content. Title and ContentText pass straight
 * through to the label and text box, and Content, SetContent and RemoveContent manage the event
 * box's child. On each size allocation the text box's maximum width is recomputed from what the
 * label leaves free. The CSS carrying the background, title colours and channel colour is rebuilt
 * on the main thread whenever PanelColor changes. Handlers, child widgets and CSS providers are
 * all released through one CompositeDisposable.
 */
using System;
using System.Reactive.Disposables;
using Gtk;
using Velbebex;
using Velbebex.Common.Types.Drawing;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using GarraRio.GTK.Controls.Themed;

namespace GarraRioViews
{
    class OptionsPanelFrame : FixedBox
    {
        private FixedBox _titleContainer;
        private FixedBox _channelcolorbar;
        private Label _titleLabel;
        private Image _betaImage;
        private FixedSizedTextBox _title;
        private EventBox _eventBox;
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();
        private bool _beta;

        public string Title
        {
            get => _titleLabel.Text;
            // Starts as the literal "Title" until a subclass or binding replaces it.
            set => _titleLabel.Text = value;
        }

        public string ContentText
        {
            get => _title.ContentText;
            set => _title.ContentText = value;
        }

        Color _optionsPanelChannelColor = Color.Transparent;

        public Color PanelColor
        {
            get => _optionsPanelChannelColor;
            set
            {
                _optionsPanelChannelColor = value;
                // Setting a colour rebuilds the whole theme so the channel-colour bar picks up the
                // new value.
                s_synchronizer.InvokeOnMainThread(BindViewsToThemes);
            }
        }

        readonly CompositeDisposable _disposables = new CompositeDisposable();

        public virtual bool BetaFeature
        {
            get => _beta;
            protected set => _beta = value;
        }

        public OptionsPanelFrame(int? widthRequest = null, bool showBeta = false, bool showChannelColor = false) : base(true, false)
        {
            if (widthRequest.HasValue)
            {
                WidthRequest = widthRequest.Value;
            }

            var frameContainer = new VBox();

            Hexpand = false;
            Vexpand = true;

            _titleLabel = new Label
            {
                Text = "Title",
                Vexpand = false,
                Hexpand = true,
                Halign = Align.End,
                Justify = Justification.Center,
                MarginLeft = 5,
                MarginRight = 2
            };
            _titleLabel.SizeAllocated += OnTitleLabelSizeAllocated;
            // Detaching the SizeAllocated handler is tied to disposal of the composite rather than
            // written out in Dispose.
            _disposables.Add(Disposable.Create(RemoveSizeAllocatedCallback));

            _title = new FixedSizedTextBox
            {
                Hexpand = false,
                Vexpand = false,
                Valign = Align.Center,
                Halign = Align.Start,
                MarginLeft = 0,
                MarginRight = 5,
                Xalign = 0.5f,
                Yalign = 0.5f,
                CropText = true,
                MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
                MinFontSize = FontSizeVariables.FixedTextMaxFontSize,
                Ellipsize = Pango.EllipsizeMode.Middle,
                ContentText = ""
            };
            _disposables.Add(_title);

            var titleContents = new Grid { Hexpand = true, Vexpand = false, Halign = Align.Fill };

            if (showBeta)
            {
                // NoShowAll keeps later ShowAll calls from changing this image's visibility, which
                // is set here directly.
                _betaImage = new Image
                {
                    Halign = Align.End,
                    Pixbuf = new Gdk.Pixbuf(_localizer.GetObject("IconsImages.BetaIcon_100x100") as byte[], 25, 25),
                    NoShowAll = true,
                    Visible = true
                };
                _disposables.Add(_betaImage);
                // Shares grid cell (0,0) with the text box attached below; the image's End
                // alignment places it at the right.
                titleContents.Attach(_betaImage, 0, 0, 1, 1);
            }

            var textBox = new HBox(false, 0) { Halign = Align.Center, Valign = Align.Center, Hexpand = true, Vexpand = true};
            textBox.PackStart(_titleLabel, false, false, 0);
            textBox.PackStart(_title, true, true, 0);

            titleContents.Attach(textBox, 0, 0, 1, 1);

            _titleContainer = new FixedBox(true, true);
            _titleContainer.Add(titleContents);
            _disposables.Add(_titleContainer);

            _titleContainer.HeightRequest = 25;
            _titleContainer.WidthRequest = 100;

            // Always created and themed, but only packed into the layout when showChannelColor is
            // true.
            _channelcolorbar = new FixedBox(true, true);
            _disposables.Add(_channelcolorbar);

            _channelcolorbar.HeightRequest = 3;
            _channelcolorbar.WidthRequest = 100;
            _channelcolorbar.MarginTop = 1;
            _channelcolorbar.MarginBottom = 1;

            _eventBox = new EventBox { Vexpand = true, Hexpand = true, Halign = Align.Fill, Valign = Align.Fill};
            
            frameContainer.PackStart(_titleContainer, false, false, 0);

            if (showChannelColor)
            {
                frameContainer.PackStart(_channelcolorbar, false, false, 0);
            }
            // Only the content area expands, so the title bar and colour bar keep their requested
            // heights.
            frameContainer.PackStart(_eventBox, true, true, 0);

            Add(frameContainer);

            BindViewsToThemes();
        }

        void OnTitleLabelSizeAllocated(object sender, SizeAllocatedArgs args)
        {
            ReapplyTitleFontSize();
        }

        /// <summary>
        /// Recomputed before the base allocation runs, so the text box's limit follows each frame
        /// resize.
        /// </summary>
        protected override void OnSizeAllocated(Gdk.Rectangle allocation)
        {
            ReapplyTitleFontSize();
            base.OnSizeAllocated(allocation);
        }

        private void ReapplyTitleFontSize()
        {
            // Example: a 210-wide frame with a 120-wide label leaves 210 − 120 − 5 − 2 − 0 − 5 =
            // 78 pixels for the content text.
            _title.MaxWidth = AllocatedWidth - _titleLabel.AllocatedWidth - _titleLabel.MarginLeft - _titleLabel.MarginRight - _title.MarginLeft - _title.MarginRight;
        }

        private void BindViewsToThemes()
        {
            // The channel colour is spliced into the CSS as text via ColorExtensions.ToCssString;
            // the rest of the stylesheet stays fixed.
            var disposableThemeWidget = new ThemeCssProvider(@"
@define-color base_bg {{OptionPanelBackgroundColor}};
@define-color title_container_bg {{OptionPanelTitleBackgroundColor}};
@define-color title_container_fg {{OptionPanelTitleForegroundColor}};
@define-color channel_color " + ColorExtensions.ToCssString(PanelColor) + @";

.ops_base {
  background-color: @base_bg;
  border-radius: {{$largeCornerRadius}};
}

.ops_titlecontainer {
  background-color: @title_container_bg;
  color: @title_container_fg;
  border: none;
  background-image: none;
  border-top-left-radius: {{$largeCornerRadius}};
  border-top-right-radius: {{$largeCornerRadius}};
}

.ops_channelcolorbar {
  background-color: @channel_color;
  border: none;
}
", null);
            // Each call creates a new provider and keeps it in _disposables until the frame is
            // disposed.
            _disposables.Add(disposableThemeWidget);

            disposableThemeWidget.ThemeWidget(_titleLabel, "velbebex_medium_font_size", false);
            disposableThemeWidget.ThemeWidget(_title, "velbebex_medium_font_size", false);
            disposableThemeWidget.ThemeWidget(_titleContainer, "ops_titlecontainer", false);
            disposableThemeWidget.ThemeWidget(_channelcolorbar, "ops_channelcolorbar", false);
            disposableThemeWidget.ThemeWidget(this, "ops_base", false);
        }

        void RemoveSizeAllocatedCallback()
        {
            _titleLabel.SizeAllocated -= OnTitleLabelSizeAllocated;
        }

        public void SetContent(Widget list)
        {
            _eventBox.Child = list;
        }

        public void RemoveContent(Widget childWidget)
        {
            // Clears the content only when the given widget is the current child, so removing some
            // other widget leaves the content untouched.
            if (_eventBox?.Child?.Equals(childWidget) == true)
            {
                _eventBox.Child = null;
            }
        }

        public Widget Content
        {
            get => _eventBox.Child;
            set => _eventBox.Child = value;
        }

        protected override void Dispose(bool disposed)
        {
            if (disposed)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposed);
        }

        /// <summary>
        /// Static, so it is initialised before any instance and is usable from the PanelColor
        /// setter.
        /// </summary>
        private static readonly ISynchronizer s_synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
    }
}
