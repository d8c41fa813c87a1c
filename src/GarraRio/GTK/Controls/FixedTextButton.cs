/*
 * Places a FixedSizedTextBox inside a FixedBox as the content of a GTK button and themes the
 * button with its own CSS. Every constructor goes through the (keepWidth, keepHeight) one, which
 * builds the label and box; the others then set the text or swap in a different child. Width and
 * height requests are passed down as size limits for the label. The label, the box and the CSS
 * provider are held in one CompositeDisposable that is released in Dispose.
 */
using Gtk;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Button = Gtk.Button;
using System;
using System.Linq;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Controls
{
    public class FixedTextButton : Button
    {
        private readonly FixedBox _fixedBox;
        private readonly FixedSizedTextBox _fixedSizedTextBox;

        public FixedTextButton(string label, bool keepWidth, bool keepHeight)
            : this(keepWidth, keepHeight)
        {
            _fixedSizedTextBox.ContentText = label;
        }

        public FixedTextButton(Widget child, bool keepWidth, bool keepHeight)
            : this(keepWidth, keepHeight)
        {
            // The chained constructor already placed the text box here, so it is removed; it stays
            // in _disposables and is still disposed with the button.
            if (_fixedBox.Child != null)
            {
                _fixedBox.Remove(_fixedBox.Child);
            }
            _fixedBox.Add(child);
        }

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public FixedTextButton(bool keepWidth, bool keepHeight)
        {
            // Right after construction base.WidthRequest is GTK's unset value -1, so the label's
            // MaxWidth is -1 and text passes through unformatted until WidthRequest is set.
            // MaxHeight keeps its int.MaxValue default, and HeightRequest 28 sizes the label
            // itself.
            _fixedSizedTextBox = new FixedSizedTextBox
            {
                // dims
                Hexpand = false,
                Vexpand = false,
                // general modification
                Valign = Align.Center,
                Halign = Align.Center,
                Yalign = 0.5f,
                Xalign = 0.5f,
                MaxWidth = base.WidthRequest,
                HeightRequest = 28,
                MarginLeft = 0,
                MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
                CropText = true
            };
            // The label is disposed with the button even after a child widget replaces it.
            _disposables.Add(_fixedSizedTextBox);

            var fixedBox = new FixedBox(keepWidth, keepHeight);
            fixedBox.Add(_fixedSizedTextBox);
            _fixedBox = fixedBox;
            _disposables.Add(_fixedBox);

            // add the fixed label to button
            base.Add(_fixedBox);

            Initialize();
        }

        private void Initialize()
        {
            var substitutionEngine = new VariableSubstitutionEngine();
            // The disabled-state pseudo-class is substituted by GTK version: "insensitive" is
            // listed with 3.18, and "disabled" is the entry with no version.
            substitutionEngine.Define("disabled", new System.Collections.Generic.List<VariableMapping>()
            {
                new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                new VariableMapping(null, "disabled"),
            });

            var cssProvider = new ThemeCssProvider(BUTTON_CSS, substitutionEngine);
            _disposables.Add(cssProvider);

            cssProvider.ThemeWidget(this, "fixed_button");

            // Drops the themed_button class, if present, so only the fixed_button rules from
            // BUTTON_CSS style this button.
            StyleContext.RemoveClass("themed_button");
        }
        /// <summary>
        /// This hides Container.Add rather than overriding it, so only calls through a
        /// FixedTextButton reference land here; the new widget replaces the current content,
        /// keeping a single child.
        /// </summary>
        public void Add(Widget widget)
        {
            if (_fixedBox.Child != null)
            {
                _fixedBox.Remove(_fixedBox.Child);
            }
            _fixedBox.Add(widget);
        }

        public void Remove(Widget widget)
        {
            // Widgets that are not in the FixedBox are ignored rather than passed to the base.
            if (_fixedBox.Children.Contains(widget))
            {
                _fixedBox.Remove(widget);
            }
        }

        /// <summary>
        /// This also hides the base property. Setting 120 gives the button 120 and gives the
        /// FixedBox and the label limit 118; the getter then returns 118, not the value assigned.
        /// </summary>
        public int WidthRequest
        {
            get { return _fixedBox.WidthRequest; }
            set
            {
                base.WidthRequest = value;
                _fixedBox.WidthRequest = value-2;
                _fixedSizedTextBox.MaxWidth = _fixedBox.WidthRequest;
            }
        }

        /// <summary>
        /// As with width, the box and the label's MaxHeight get two less than the button.
        /// </summary>
        public int HeightRequest
        {
            get { return _fixedBox.HeightRequest; }
            set
            {
                base.HeightRequest = value;
                _fixedBox.HeightRequest = value-2;
                _fixedSizedTextBox.MaxHeight = _fixedBox.HeightRequest;
            }
        }

        /// <summary>
        /// This sets the label limit directly; the next WidthRequest assignment overwrites it.
        /// </summary>
        public int LabelMaxWidth
        {
            get { return _fixedSizedTextBox.MaxWidth; }
            set
            {
                _fixedSizedTextBox.MaxWidth = value;
            }
        }

        public int LabelMaxHeight
        {
            get { return _fixedSizedTextBox.MaxHeight; }
            set
            {
                _fixedSizedTextBox.MaxHeight = value;
            }
        }

        public string Label
        {
            get
            {
                return _fixedSizedTextBox.ContentText;
            }
            set
            {
                _fixedSizedTextBox.ContentText = value;
            }
        }

        public Align LabelHAlign
        {
            get
            {
                return _fixedSizedTextBox.Halign;
            }
            set
            {
                _fixedSizedTextBox.Halign = value;
            }
        }

        public int LabelMargin
        {
            get { return _fixedSizedTextBox.Margin; }
            set { _fixedSizedTextBox.Margin = value; }
        }

        public Pango.EllipsizeMode Ellipsize
        {
            get
            {
                return _fixedSizedTextBox.Ellipsize;
            }
            set
            {
                _fixedSizedTextBox.Ellipsize = value;
            }
        }

        /// <summary>
        /// Font-size limits apply at the label's next reformat, such as a Label or size change.
        /// </summary>
        public double MaxFontSize
        {
            get { return _fixedSizedTextBox.MaxFontSize; }
            set { _fixedSizedTextBox.MaxFontSize = value; }
        }

        public double MinFontSize
        {
            get { return _fixedSizedTextBox.MinFontSize; }
            set { _fixedSizedTextBox.MinFontSize = value; }
        }

        public void Localize(string resourceId)
        {
            // The label keeps the resource id and fetches the text again on each culture change.
            _fixedSizedTextBox.LocalizeContentText(resourceId);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This releases the label, the FixedBox and the CSS provider registered in the
                // constructor and in Initialize.
                _disposables.Dispose();
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only $disabled is defined in Initialize; the * selectors apply the same rules to the
        /// label and any other descendants.
        /// </summary>
        private static readonly string BUTTON_CSS = @"
@define-color fb_fg_normal {{ButtonNormalForegroundColor}};
@define-color fb_bg_normal {{ButtonNormalBackgroundColor}};
@define-color fb_border_normal {{ButtonNormalBorderColor}};
@define-color fb_fg_hover {{ButtonHoverForegroundColor}};
@define-color fb_bg_hover {{ButtonHoverBackgroundColor}};
@define-color fb_fg_pressed {{ButtonPressedForegroundColor}};
@define-color fb_bg_pressed {{ButtonPressedBackgroundColor}};
@define-color fb_fg_disabled {{ButtonDisabledForegroundColor}};
@define-color fb_bg_disabled {{ButtonDisabledBackgroundColor}};
@define-color fb_border_disabled {{ButtonDisabledBorderColor}};

.fixed_button,
.fixed_button * {
  border-radius: {{$normalCornerRadius}};
  border-width: 1px;
  border-style: solid;
  font-size: {{$mediumFont}};
  color: @fb_fg_normal;
  background-color: @fb_bg_normal;
  border-color: @fb_border_normal;
}

.fixed_button:hover,
.fixed_button:hover * {
  color: @fb_fg_hover;
  background-color: @fb_bg_hover;
}

.fixed_button:active,
.fixed_button:active * {
  color: @fb_fg_pressed;
  background-color: @fb_bg_pressed;
}

.fixed_button:{{$disabled}},
.fixed_button:{{$disabled}} * {
  color: @fb_fg_disabled;
  background-color: @fb_bg_disabled;
  border-color: @fb_border_disabled;
}
";
    }
}
