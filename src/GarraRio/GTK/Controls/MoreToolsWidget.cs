/*
 * Builds a fixed-width tool tile: a themed image button with a hidden badge icon and, in the
 * second row of its grid, a localized caption. The constructor stores the resource ids and sizes.
 * InitializeComponents then creates the caption, badge and button, calls ApplyCssStyle to attach
 * the shared MoreToolsStyledBox stylesheet, and binds the caption to the label resource. The
 * widgets, the theme provider and the localization binding all go into one CompositeDisposable,
 * which Dispose(true) releases. SetButtonPosition later swaps the corner-rounding class.
 */
using System;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.IoC;
using GarraRio.GTK.Controls.Themed;
using GarraRioViews;

namespace GarraRio.GTK.Controls
{
	public class MoreToolsWidget : MoreToolsStyledBox
	{
        #region Dispose

        protected readonly CompositeDisposable Disposable = new CompositeDisposable();

        #endregion Dispose

        #region Constructor

        /// <summary>
        /// Field initializers, including the Loc lookup and the Quaternary default shape, have
        /// already run when this body starts. InitializeComponents is virtual and called from here,
        /// so an override runs before any derived constructor body and cannot rely on fields that
        /// body sets.
        /// </summary>
        public MoreToolsWidget(string labelResourceId, string imageResourceId, string betaIconResourceId, int imageWidth, int imageHeight)
		{
            LabelResourceId = labelResourceId;
            ImageResourceId = imageResourceId;
            betaIconResourceId_ = betaIconResourceId;
            imageWidth_ = imageWidth;
            imageHeight_ = imageHeight;

            Initialize();
        }

        void Initialize()
        {
            InitializeComponents();
		}

        protected virtual void InitializeComponents()
        {
            // Each template is a composite format string for one to five items, with up to two
            // line breaks. In the interpolated entries the doubled braces come out as single
            // braces, so $"{{0}}{Environment.NewLine}{{1}}" becomes {0}, a line break, {1}. There
            // are 1, 2, 3, 6 and 9 templates for one to five items respectively.
            TextView = new FixedSizedTextBox
            {
                MaxFontSize = FontSizeVariables.ExtraSmallFontSize,
                MaxWidth = 62,
                HeightRequest = 24,
                MaxHeight = 24,
                Valign = Align.Start,
                Vexpand = false,
                Halign = Align.Center,
                Hexpand = false,
                Justify = Justification.Center,
                Templates = new[]
                {
                    "{0}",
                    "{0} {1}",
                    $"{{0}}{Environment.NewLine}{{1}}",
                    $"{{0}} {{1}}{Environment.NewLine}{{2}}",
                    $"{{0}}{Environment.NewLine}{{1}} {{2}}",
                    $"{{0}}{Environment.NewLine}{{1}}{Environment.NewLine}{{2}}",
                    $"{{0}} {{1}} {{2}}{Environment.NewLine}{{3}}",
                    $"{{0}} {{1}}{Environment.NewLine}{{2}} {{3}}",
                    $"{{0}}{Environment.NewLine}{{1}} {{2}} {{3}}",
                    $"{{0}} {{1}}{Environment.NewLine}{{2}}{Environment.NewLine}{{3}}",
                    $"{{0}}{Environment.NewLine}{{1}} {{2}}{Environment.NewLine}{{3}}",
                    $"{{0}}{Environment.NewLine}{{1}}{Environment.NewLine}{{2}} {{3}}",
                    $"{{0}} {{1}} {{2}} {{3}}{Environment.NewLine}{{4}}",
                    $"{{0}} {{1}} {{2}}{Environment.NewLine}{{3}} {{4}}",
                    $"{{0}} {{1}}{Environment.NewLine}{{2}} {{3}} {{4}}",
                    $"{{0}}{Environment.NewLine}{{1}} {{2}} {{3}} {{4}}",
                    $"{{0}} {{1}} {{2}}{Environment.NewLine}{{3}}{Environment.NewLine}{{4}}",
                    $"{{0}} {{1}}{Environment.NewLine}{{2}} {{3}}{Environment.NewLine}{{4}}",
                    $"{{0}} {{1}}{Environment.NewLine}{{2}}{Environment.NewLine}{{3}} {{4}}",
                    $"{{0}}{Environment.NewLine}{{1}} {{2}}{Environment.NewLine}{{3}} {{4}}",
                    $"{{0}}{Environment.NewLine}{{1}} {{2}} {{3}}{Environment.NewLine}{{4}}"
                }
            };

            Disposable.Add(TextView);

            // NoShowAll keeps a parent's ShowAll from revealing the badge, so only BetaIconVisible
            // changes its visibility.
            icon_ = new Gtk.Image
            {
                Visible = false,
                NoShowAll = true,
            };

            // The width request of 62 matches the caption's MaxWidth.
            FixedBox suppressTextOffsetBox = new FixedBox(keepWidth: true, keepHeight: false)
            {
                WidthRequest = 62
            };

            suppressTextOffsetBox.Add(TextView);

            // The nested ContentGrid initializer has no new, so it sets margins and row spacing on
            // the grid the button already owns. The variable is typed as the base
            // ThemedGridButton, hence the cast back to reach ForegroundContainer.
            ThemedGridButton button = new ThemedImageButton(ImageResourceId, isInverted: false, width: imageWidth_, height: imageHeight_, Align.Center, Align.Center)
            {
                ContentGrid =
                {
                    Margin = 0,
                    MarginTop = 2,
                    RowSpacing = 2
                }
            };

            ((ThemedImageButton) button).ForegroundContainer.Add(icon_);
            // Grid.Attach puts the caption at column 0, row 1, spanning one cell, beneath row 0.
            button.ContentGrid.Attach(suppressTextOffsetBox, 0, 1, 1, 1);
            ThemedButton = button;

            Disposable.Add(ThemedButton);

            Add(ThemedButton);

            // Must come after the ThemedButton assignment, because ApplyCssStyle themes
            // ThemedButton and TextView and sets themer_, which SetButtonPosition relies on.
            ApplyCssStyle();

            Disposable.Add(
                Loc.Localize(TextView, () => TextView.ContentText, LabelResourceId));

            // The as cast yields null when the resource is not a byte array. The badge uses the
            // same width and height passed for the button image.
            icon_.Pixbuf = new Pixbuf(Loc.GetObject(betaIconResourceId_) as byte[], imageWidth_, imageHeight_);
        }

        protected virtual void ApplyCssStyle()
        {
            themer_ = new ThemeCssProvider(CssStyle, Macros);
            Disposable.Add(themer_);
            themer_.ThemeWidget(ThemedButton, "mti_button");
            themer_.ThemeWidget(TextView, "velbebex_extra_small_font_size");
            themer_.ThemeWidget(ThemedButton, GetBoxStyleClassName(boxShape_));
        }

        /// <summary>
        /// Primary gives ftb_leftmost, Secondary ftb_rightmost, and Tertiary ftb_middle. Anything
        /// else, including the initial Quaternary, gives ftb_single, which rounds all four corners.
        /// </summary>
        static string GetBoxStyleClassName(ViewKind cornerType)
        {
            switch(cornerType)
            {
                case ViewKind.Primary:
                    return "ftb_leftmost";

                case ViewKind.Secondary:
                    return "ftb_rightmost";

                case ViewKind.Tertiary:
                    return "ftb_middle";

                default:
                    return "ftb_single";
            }
        }

        /// <summary>
        /// Handlers attach directly to the inner button's Clicked, so the sender they receive is
        /// that button, not this widget.
        /// </summary>
        public event EventHandler ButtonClick
        {
            add => ThemedButton.Clicked += value;
            remove => ThemedButton.Clicked -= value;
        }

        #endregion Constructor

        #region Width Management

        /// <summary>
        /// Hides the inherited property and forwards both get and set to it unchanged.
        /// </summary>
        public int WidthRequest
        {
            get => base.WidthRequest;
            set
            {
                base.WidthRequest = value;
            }
        }

        #endregion Width Management

        #region Beta Icon Management

        public bool BetaIconVisible
        {
            get => betaIconVisible_;
            set
            {
                // A repeated set with the same value returns early without touching the badge.
                if (betaIconVisible_ == value)
                {
                    return;
                }

                betaIconVisible_ = value;

                icon_.Visible = betaIconVisible_;
            }
        }

#endregion Beta Icon Management

        #region Themeable Elements

        /// <summary>
        /// For example, moving from the default Quaternary to Primary removes ftb_single and then
        /// themes ftb_leftmost. The old class is removed first so only one corner class stays on
        /// the button. themer_ must already exist; ApplyCssStyle creates it during construction.
        /// </summary>
        internal void SetButtonPosition(ViewKind cornerType)
        {
            if(cornerType == boxShape_)
            {
                return;
            }

            ThemedButton.StyleContext.RemoveClass(GetBoxStyleClassName(boxShape_));

            boxShape_ = cornerType;

            themer_.ThemeWidget(ThemedButton, GetBoxStyleClassName(boxShape_));
        }

        #endregion Themeable Elements

        #region Fields

        private readonly int imageWidth_;
        private readonly int imageHeight_;

        protected ThemedGridButton ThemedButton;
        protected FixedSizedTextBox TextView;
        private Gtk.Image icon_;
        protected readonly string LabelResourceId;
        protected readonly string ImageResourceId;
        private readonly string betaIconResourceId_;
        private bool betaIconVisible_ = false;

        private ThemeCssProvider themer_;
        private ViewKind boxShape_ = ViewKind.Quaternary;

        /// <summary>
        /// Resolved from the default IoC container before the constructor body runs, so
        /// InitializeComponents can use it.
        /// </summary>
        protected readonly Localizer Loc = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

#endregion Fields

        #region Dispose

        /// <summary>
        /// Disposing the composite releases the caption, button, theme provider and localization
        /// binding added during setup. On the finalizer path these managed parts are skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Disposable.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
