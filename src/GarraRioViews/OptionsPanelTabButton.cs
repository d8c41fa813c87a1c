/*
 * Builds a selectable tab button from a localized label and an optional themed icon, lays them out
 * in the inherited content grid, and styles the button with a CSS provider. That provider is built
 * from a theme template plus an optional font-size rule. Selection and GTK widget state are mapped
 * onto CSS classes and the icon's themed state, so the look follows hover, press, disable and
 * selection. The constructor must store its settings before Init reads them, and SetStyling runs
 * after Init so the CSS classes reach the label and icon already in the tree.
 */
using Gdk;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using ContentAlignment = Gtk.Align;

namespace GarraRioViews
{
    /// <summary>	
    /// A tab button shown within the tray of an options panel.
    /// </summary>
    internal sealed class OptionsPanelTabButton: ThemedGridButton
    {
        private ThemeCssProvider _colorStyling;
        private LocalizedLabel _title;
        private OptionsPanelTabImage _icon;
        private FixedBox _titleBox;
        private readonly bool _baseColorize;
        private readonly int _iconWidth;
        private readonly int _iconHeight;
        private int _width;
        private readonly string _font;
        private readonly PositionType _titleIconRelation;
        private readonly bool _overrideFont;
        private readonly Widget _payload;

        /// <summary>
        /// Colour values stay as double-brace placeholders and are handed to ThemeCssProvider with
        /// the text; the rules cover the normal, hover and selected looks for the tab_button and
        /// tab_button_selected classes.
        /// </summary>
        private const string STYLE_TEXT =
            "\r\n@define-color tabNormalForegroungColor {{OptionsPanelTabButtonNormalForegroundColor}};\r\n@define-color tabHoverBackgroundColor {{OptionsPanelTabButtonHoverBackgroundColor}};\r\n@define-color tabHoverForegroundColor {{OptionsPanelTabButtonHoverForegroundColor}};\r\n@define-color tabSelectedBackgroundColor {{OptionsPanelTabButtonSelectedBackgroundColor}};\r\n@define-color tabSelectedForegroundColor {{OptionsPanelTabButtonSelectedForegroundColor}};\r\n\r\n.tab_button { \r\n  color: @tabNormalForegroungColor;\r\n  background-color: transparent;\r\n  border: none;\r\n  box-shadow: none;\r\n  font-size: {{$xsmallFont}};\r\n}\r\n\r\n.tab_button * {\r\n  color: @tabNormalForegroungColor;\r\n  background-color: transparent;\r\n}\r\n\r\n.tab_button:hover {\r\n  background-color: @tabHoverBackgroundColor;\r\n  color: @tabHoverForegroundColor;\r\n  border: none;\r\n}\r\n\r\n.tab_button:hover * {\r\n  color: @tabHoverForegroundColor;\r\n}\r\n\r\n.tab_button_selected {\r\n  background-color: @tabSelectedBackgroundColor;\r\n  border: none;\r\n}\r\n\r\n.tab_button_selected * {\r\n  color: @tabSelectedForegroundColor;\r\n}\r\n";

        /// <summary>
        /// SetStyling replaces the marker text with the caller's trimmed font string.
        /// </summary>
        private const string OVERRIDE_STYLE_TEXT =
            "\r\n.themed_tab_title {\r\n  font-size: ###FONT SIZE GOES HERE###;\r\n}\r\n";
        
        /// <summary>
        /// Initialize a new instance of <see cref="OptionsPanelTabButton"/>
        /// </summary>
        /// <param name="text">Label text for the tab</param>
        /// <param name="resourceAssemblyId">Optional path to a tab base image</param>
        /// <param name="payload">Payload widget to display within the tab</param>
        /// <param name="titleIconRelation">Relation of Title to Icon</param>
        /// <param name="baseColorize">If true, then the base image will be colorized as part of the tab rendering</param>
        /// <param name="font">The font to use for the title. (overrides the default)</param>
        public OptionsPanelTabButton(string text, string resourceAssemblyId, Widget payload, PositionType titleIconRelation, bool baseColorize, int iconWidth = -1, int iconHeight = -1, int width = -1,
            string font = null)
          : base(isInverted: false, gridHorizontalAlign: ContentAlignment.Center, gridVerticalAlign: ContentAlignment.Center)
        {
            _baseColorize = baseColorize;
            _iconWidth = iconWidth;
            _iconHeight = iconHeight;
            _width = width;
            // A null, empty or whitespace-only font means no override, and _font then stays null.
            _overrideFont = !string.IsNullOrWhiteSpace(font);
            if (_overrideFont)
            {
                _font = font.Trim();
            }
            _titleIconRelation = titleIconRelation;
            _payload = payload;
            // Init reads the icon size, width and title relation set above, so these assignments
            // must come first.
            Init(text, resourceAssemblyId);
            SetStyling();
        }

        /// <summary>
        /// Applies the stored width to the button, label, title box and grid alike; a width of -1
        /// leaves GTK's natural width request in place.
        /// </summary>
        private void SetStyle()
        {
            base.WidthRequest = _width;
            _title.WidthRequest = _width;
            if (_titleBox != null)
            {
                _titleBox.WidthRequest = _width;
            }
            ContentGrid.WidthRequest = _width;
        }

        public Widget Content
        {
            get
            {
                return _payload;
            }
        }

        public int TabWidth
        {
            get { return _width; }
            set
            {
                // Equal values are ignored, so the widgets are not resized needlessly.
                if (_width != value)
                {
                    _width = value;
                    SetStyle();
                }
            }
        }

        public string LabelText
        {
            get { return _title.LocalizationKey; }
            set { _title.LocalizationKey = value; }
        }

        public string ImageMaskId
        {
            get { return _icon?.MaskResourceId ?? string.Empty; }
            // The setter is ignored when the tab has no icon or the value is null or empty, so an
            // existing mask is never cleared.
            set
            {
                if (_icon != null && !string.IsNullOrEmpty(value))
                {
                    _icon.MaskResourceId = value;
                }
            }
        }

        protected override void IsSelectedPropertyChange()
        {
            // Swapping the classes, rather than adding both, keeps the normal and selected CSS
            // rules from applying together.
            if (IsSelected)
            {
                SetColorizer(Velbebex.Services.Themes.ThemedIconState.Selected);
                StyleContext.RemoveClass("tab_button");
                StyleContext.AddClass("tab_button_selected");
            }
            else
            {
                SetColorizer(Velbebex.Services.Themes.ThemedIconState.Normal);
                StyleContext.RemoveClass("tab_button_selected");
                StyleContext.AddClass("tab_button");
            }
        }

        private void SetColorizer(Velbebex.Services.Themes.ThemedIconState state)
        {
            if (_icon != null)
            {
                _icon.CurrentState = state;
            }
        }

        protected override void OnStateChanged(StateType previousState)
        {
            // A selected tab keeps its selected icon in the Normal and Prelight states, while
            // Active and Insensitive override it; Selected and all other states leave the icon
            // unchanged.
            switch (State)
            {
                case StateType.Normal:
                    SetColorizer(IsSelected ? Velbebex.Services.Themes.ThemedIconState.Selected : Velbebex.Services.Themes.ThemedIconState.Normal);
                    break;
                    
                case StateType.Active:
                    SetColorizer(Velbebex.Services.Themes.ThemedIconState.Active);
                    break;
                    
                case StateType.Prelight:
                    SetColorizer(IsSelected ? Velbebex.Services.Themes.ThemedIconState.Selected : Velbebex.Services.Themes.ThemedIconState.Prelight);
                    break;
                    
                case StateType.Insensitive:
                    SetColorizer(Velbebex.Services.Themes.ThemedIconState.Disabled);
                    break;
                    
                case StateType.Selected:
                    break;
                    
                default:
                    break;
            }

            base.OnStateChanged(previousState);
        }

        private void Init(string text, string resourceAssemblyId)
        {
            _title = new LocalizedLabel();
            // LineWrap is false, so the word wrap mode has no effect until wrapping is turned on.
            _title.LineWrapMode = Pango.WrapMode.Word;
            _title.LineWrap = false;
            _title.LocalizationKey = text;
            // The label goes into the inherited Disposable collection, as the icon does below.
            Disposable.Add(_title);

            // Without an icon path, the label goes straight into the grid and no title box exists;
            // SetStyle and ImageMaskId check for this case.
            if (resourceAssemblyId != null)
            {
                // Create our fixed box overlay
                _titleBox = new FixedBox(true, false);
                _titleBox.Add(_title);
                _icon = new OptionsPanelTabImage(maskResourceId: resourceAssemblyId, width: _iconWidth, height: _iconHeight);
                Disposable.Add(_icon);
                // The widget asks for 18 pixels of height whatever icon height was passed.
                _icon.HeightRequest = 18;
            }

            ContentGrid.MarginTop = 4;
            ContentGrid.RowSpacing = 3;

            if (_icon == null)
            {
                ContentGrid.Attach(child: _title, left: 0, top: 0, width: 1, height: 1);
            }
            else
            {
                ContentGrid.Attach(child: _icon, left: 0, top: 0, width: 1, height:1);
                // The title box is placed on the side of the icon given by the title relation, for
                // example below it for PositionType.Bottom.
                ContentGrid.AttachNextTo(child: _titleBox, sibling: _icon, side: _titleIconRelation, width: 1, height: 1);
            }

            ContentGrid.Hexpand = false;

            // Called here because the width was stored before the label and grid existed.
            SetStyle();
        }

        /// <summary>
        /// Set the styling for the tab labels
        /// </summary>
        private void SetStyling()
        {
            // For a font of 12px, the override appends a .themed_tab_title rule with font-size
            // 12px after the template.
            var cssText = string.Empty;
            if (_overrideFont)
            {
                cssText = OVERRIDE_STYLE_TEXT.Replace("###FONT SIZE GOES HERE###", _font);
            }

            cssText = STYLE_TEXT + cssText;

            _colorStyling = new ThemeCssProvider(cssText, null);

            // The themed_tab_title class is applied only when that rule exists.
            if (_overrideFont)
            {
                _colorStyling.ApplyThemeToWidgetTree(this, new[] { "tab_button", "themed_tab_title" });
            }
            else
            {
                _colorStyling.ApplyThemeToWidgetTree(this, new[] { "tab_button" });
            }

            // Invalidating makes GTK recompute styles with the new provider and classes.
            StyleContext.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            // SetStyling assigns the provider during construction, so it is set by the time
            // Dispose runs.
            if (disposing)
                _colorStyling.Dispose();
            base.Dispose(disposing);
        }
    }
}
