/*
 * Shows text in a GTK label and shrinks it to fit a maximum width and height. Changes to the text,
 * the limits or the ellipsis mode call FormatContentText. That method either picks a format
 * template, fits multi-line text, or steps the font size down from MaxFontSize to MinFontSize,
 * reloading a CSS rule on the single ThemeCssProvider and measuring at each step, and then
 * optionally crops characters. A localizer subscription fetches a stored resource string again
 * whenever the culture changes. CropText, MultiLine and the font-size limits take effect only at
 * the next reformat.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Text.RegularExpressions;
using Gtk;
using Pango;
using Velbebex.Common.Types.Drawing;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using EllipsisPosition = Velbebex.Helpers.Extensions.Ellipsis.EllipsisPosition;

namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// Label with width/height constraints
    /// </summary>
    public class FixedSizedTextBox : Label
    {
        private readonly Localizer _localizer;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private string _contentText = string.Empty;

        public FixedSizedTextBox()
        {
            // Resolved under VelbebexIoC.DefaultInstanceName, so registration
            // must use exactly that name.
            _localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

            // The name matches the #FixedSizeTextBox selector built in ThemeCssDataCache; the
            // font_size class added in InitializeProvider is the other selector of that rule.
            Name = "FixedSizeTextBox";

            // Field initializers have already run, so the first CSS uses the default _maxFontSize
            // (LargeFontSize).
            InitializeProvider();

            Valign = Align.Start;
            Vexpand = false;
            Hexpand = false;
            // The list starts empty and the setter is private, so callers fill it through the
            // getter before using Templates.
            SplitStrings = new List<string>();
            LineWrapMode = Pango.WrapMode.Word;
            Xalign = 0;
            Margin = 0;

            // The subscription is released with the control in Dispose.
            _disposables.Add(_localizer.CultureChanged.Subscribe(OnCultureChanged));
        }

        /// <summary>
        /// The content text being displayed in the label.
        /// </summary>
        public string ContentText
        {
            get { return _contentText; }
            set
            {
                // An unchanged value skips re-measuring in FormatContentText.
                if (_contentText.Equals(value))
                    return;

                _contentText = value;
                
                // Text receives the fitted string while ContentText keeps the full original, so
                // later limit changes refit from the untouched text.
                Text = FormatContentText(value);
            }
        }

        /// <summary>
        /// Maximum width of the label.
        /// </summary>
        public int MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                _maxWidth = value;

                // Reformatting is skipped while either limit is zero or negative or there is no
                // text; the new width is still stored for the next format.
                if (IsValid())
                {
                    Text = FormatContentText(_contentText);
                }
            }
        }

        /// <summary>
        /// Maximum height of the label.
        /// </summary>
        public int MaxHeight
        {
            get { return _maxHeight; }
            set
            {
                _maxHeight = value;

                if (IsValid())
                {
                    Text = FormatContentText(_contentText);
                }
            }
        }

        /// <summary>
        /// Maximum size of text area
        /// </summary>
        public Size MaxSize
        {
            get { return new Size(_maxWidth, _maxHeight); }
            set
            {
                _maxWidth = value.Width;
                _maxHeight = value.Height;

                // If the label has valid size & text, then the ContentText can be updated.
                if (IsValid())
                {
                    Text = FormatContentText(_contentText);
                }
            }
        }

        /// <summary>
        /// String trimming behaviour when label content does not conform to size/number of lines
        /// </summary>
        public EllipsizeMode Ellipsize
        {
            get { return _ellipsis; }
            set
            {
                if (_ellipsis == value)
                    return;

                _ellipsis = value;

                // This reformats even when IsValid fails; FormatContentText then returns the text
                // unchanged.
                Text = FormatContentText(_contentText);
            }
        }

        /// <summary>
        /// Crop the text to fit.
        /// Is the label does not have sufficient space for the ContentText then text will be cropped.
        /// </summary>
        public bool CropText
        {
            get { return _cropText; }
            // This does not reformat; only the single-line crop loop reads it, at the next format.
            set { _cropText = value; }
        }

        /// <summary>
        /// Enable/Disable multiple lines of text in the label control.
        /// </summary>
        public bool MultiLine
        {
            get { return _multiLine; }
            // This does not reformat; FormatContentText picks it up on its next call.
            set { _multiLine = value; }
        }

        /// <summary>
        /// This is the upper bound of the font-size search, and MinFontSize is the lower bound;
        /// neither setter reformats.
        /// </summary>
        public double MaxFontSize
        {
            get { return _maxFontSize; }
            set { _maxFontSize = value; }
        }

        public double MinFontSize
        {
            get { return _minFontSize; }
            set { _minFontSize = value; }
        }

        private bool IsValid()
        {
            // With the int.MaxValue defaults both limits pass, so any non-empty text is valid
            // until a limit is set to zero or below.
            return MaxWidth > 0 && MaxHeight > 0 && !string.IsNullOrEmpty(_contentText);
        }

        public IList<string> SplitStrings { get; private set; }

        public string[] Templates
        {
            get { return _templates; }
            set
            {
                _templates = value;

                // The map is rebuilt on each assignment; Dictionary.Add throws ArgumentException
                // if the same template string appears twice.
                _templateCount = new Dictionary<string, int>();


                foreach (string template in _templates)
                {
                    _templateCount.Add(template, CalculateTemplateCount(template));
                }
            }
        }

        private string ThemeCssDataCache(double fontSize)
        {
            // The size is printed with the invariant culture, so 10.5 stays "10.5" under cultures
            // that use a decimal comma. {{$fontCheckingSize}} is replaced by the unit defined in
            // InitializeProvider.
            var css = @"
#FixedSizeTextBox,
.font_size{
font-size: " + fontSize.ToString(CultureInfo.InvariantCulture) + @"{{$fontCheckingSize}};
}";

            return css;
        }


        private ThemeCssProvider _provier;

        private void InitializeProvider()
        {
            var gtkVersion = GtkVersion.GetCurrentGtkVersion();
            
            var substitutionEngine = new VariableSubstitutionEngine();
            // The unit placeholder gets a "pt" entry tied to GTK 3.20 and a "px" entry with no
            // version.
            substitutionEngine.Define("fontCheckingSize", new List<VariableMapping>()
            {
                new VariableMapping(new GtkVersion(3, 20), "pt"),
                new VariableMapping(null, "px"),
            });

            // One provider is kept for the control's lifetime; the fitting loops replace its CSS
            // through LoadCss.
            _provier = new ThemeCssProvider(ThemeCssDataCache(MaxFontSize), substitutionEngine);
            _provier.ThemeWidget(this, "font_size");
        }
        
        #region text functions
        private string FormatContentText(string text)
        {
            if (!IsValid())
            {
                return text;
            }

            // multiple format options specified as templates
            if (_templates != null && _templates.Length > 0)
            {
                // Templates take precedence: when any are set, MultiLine, Ellipsize and CropText
                // are not used.
                return FormatContentByTemplate(text);
            }

            EllipsisPosition ellipsisPosition;

            // Only End and Middle map directly; None, which is the default, and Start both crop
            // from the start of the string.
            if (Ellipsize == EllipsizeMode.End)
                ellipsisPosition = EllipsisPosition.End;
            else if (Ellipsize == EllipsizeMode.Middle)
                ellipsisPosition = EllipsisPosition.Middle;
            else
                ellipsisPosition = EllipsisPosition.Start;

            if (MultiLine)
            {
                // Multi-line text is fitted at MinFontSize only, with no stepping; GetTextWidth
                // and GetTextHeight let the helper measure candidates in this widget's current
                // style.
                _provier.LoadCss(ThemeCssDataCache(MinFontSize));
                StyleContext?.Invalidate();
                return text.GenericFitString(MaxWidth, GetTextWidth, MaxHeight, GetTextHeight, ellipsisPosition);
            }
            
            string result = text;
            Size textSize = new Size();
            // The size steps down one point at a time and stops at the first size that fits. With
            // Max 14 and Min 10.5 it tries 14, 13, 12 and 11; 10.5 is never tried, and if nothing
            // fits the label stays at 11.
            for (double size = MaxFontSize; size >= MinFontSize; size--)
            {
                _provier.LoadCss(ThemeCssDataCache(size));
                StyleContext?.Invalidate();
                // The style is reloaded, invalidated and re-applied before measuring, so
                // GetTextSize sees this step's size.
                _provier.ThemeWidget(this, "font_size");
                textSize = result.GetTextSize(this);
                if (textSize.Width <= MaxWidth && textSize.Height <= MaxHeight)
                {
                    break;
                }
            }
            
            Size lastTextSize = new Size(0, 0);
            // This runs only when cropping is on and the last size tried still overflows; each
            // pass drops one character at the ellipsis position and measures again.
            while (_cropText && (textSize.Width > MaxWidth || textSize.Height > MaxHeight))
            {
                result = result.RemoveCharsFromString(ellipsisPosition, 1);
                textSize = result.GetTextSize(this);
                //if remove characters didn't change width then to avoid infinite loop break here
                if (textSize.Equals(lastTextSize))
                    break;
                lastTextSize = textSize;
            }

            return result;
        }

        /// <summary>
        /// Splits content on SplitStrings and keeps the templates whose placeholder count equals
        /// the number of parts. With SplitStrings ["|"], "Ann|Lee" gives two parts, so only
        /// two-placeholder templates such as "{0} {1}" are tried. An empty SplitStrings makes
        /// string.Split split on white space.
        /// </summary>
        private string FormatContentByTemplate(string content)
        {
            // Split content on the custom splitter.
            object[] parameters =
                content.Split(SplitStrings.ToArray(), StringSplitOptions.None).OfType<object>().ToArray();

            // Find possible strings that match the wanted split length
            var possible = _templateCount.Where((item) => item.Value == parameters.Length).Select(x => x.Key).ToArray();
            
            var textFound = false;
            // The result stays as the content when no template has a matching count. If templates
            // match but none fits at any size, the last template tried at the smallest size is
            // returned. No cropping happens on this path.
            string result = content;
            
            // Font size is the outer loop, so every matching template is tried at one size before
            // going smaller; template order sets preference.
            for (double size = MaxFontSize; size >= MinFontSize; size--)
            {
                _provier.LoadCss(ThemeCssDataCache(size));
                StyleContext.Invalidate();
                _provier.ThemeWidget(this, "font_size");
                foreach (string template in possible)
                {
                    result = String.Format(template, parameters);
                    Size textSize = result.GetTextSize(this);
                    if (textSize.Width <= MaxWidth && textSize.Height <= MaxHeight)
                    {
                        textFound = true;
                        break;
                    }
                }

                if (textFound)
                    break;
            }

            return result;
        }

        /// <summary>
        /// Counts brace pairs by occurrence, not by distinct index: "{0} - {1}" gives 2, and "{0}
        /// {0}" also gives 2.
        /// </summary>
        private int CalculateTemplateCount(string template)
        {
            var pattern = "{(.*?)}";

            return Regex.Matches(template, pattern).Count;
        }

        public void LocalizeContentText(string resourceId)
        {
            // The flag makes later culture changes fetch the string again; a plain ContentText
            // assignment does not clear it.
            _contentTextLocalized = true;
            _localizedResourceId = resourceId;

            UpdateContentText(_localizedResourceId);
        }

        private void UpdateContentText(string resourceId)
        {
            // Nothing happens until LocalizeContentText has run; the ContentText assignment
            // reformats only if the localized string differs.
            if (_contentTextLocalized && resourceId != null)
            {
                var newContentText = _localizer.GetString(resourceId);
                ContentText = newContentText;
            }
        }


        #endregion

        #region GTK Dispose Part

        private bool _cropText = false;
        private EllipsizeMode _ellipsis = EllipsizeMode.None;
        private bool _contentTextLocalized;
        /// <summary>
        /// These are the defaults of the font-size search range; MaxFontSize must be at least
        /// MinFontSize, or the single-line loop never runs.
        /// </summary>
        private double _maxFontSize = FontSizeVariables.LargeFontSize;
        private double _minFontSize = FontSizeVariables.ExtraSmallFontSize;
        private bool _multiLine;
        private string[] _templates;
        /// <summary>
        /// int.MaxValue means no limit until one is set.
        /// </summary>
        private int _maxHeight = int.MaxValue;
        private int _maxWidth = int.MaxValue;
        private Dictionary<string, int> _templateCount;
        private string _localizedResourceId = string.Empty;
        
        

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The CSS provider and the culture subscription are released before the base label
                // is torn down.
                _provier?.Dispose();
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
        private void OnCultureChanged(CultureInfo obj)
        {
            // Reapplies the stored resource id; this is ignored unless LocalizeContentText was
            // called.
            UpdateContentText(_localizedResourceId);
        }

        /// <summary>
        /// These are the measuring delegates for GenericFitString; both use this widget's current
        /// style, so the CSS loaded just before decides the result.
        /// </summary>
        private float GetTextWidth(string item)
        {
            return item.GetTextSize(this).Width;
        }

        private float GetTextHeight(string item)
        {
            return item.GetTextSize(this).Height;
        }

        #endregion
    }
}
