/*
 * A Button whose content sits inside a FixedBox, so its size can follow its own request rather
 * than its content's. The single FixedBox child starts as a Label; the widget constructor and Add
 * replace it, and Remove takes it out. The size request setters give the button the requested size
 * and the inner box 2 px less in each direction. Initialize styles the button with the
 * fixed_button class and removes themed_button from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Gdk;
using Cairo;
using Gtk;
using Pango;
using Velbebex.MVVM.GTK;
using Velbebex.Services.Themes;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Rectangle = Cairo.Rectangle;

namespace GarraRio.GTK.Controls
{
    public class FixedButton : Button
    {
        /// <summary>
        /// The {{$disabled}} placeholder is the variable that Initialize defines on the
        /// substitution engine. RemoveBorder adds the no_border class.
        /// </summary>
        static readonly string resourceString =
@"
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

.no_border{
border-width: 0px;
}
";
        private readonly FixedBox fixedBox;
        private readonly Label label;

        public FixedButton(string label, bool keepWidth, bool keepHeight)
            : this(keepWidth, keepHeight)
        {
            this.label.Text = label;
        }

        /// <summary>
        /// Replaces the default Label with the given child; the Label property and Localize still
        /// act on that detached label.
        /// </summary>
        public FixedButton(Widget child, bool keepWidth, bool keepHeight)
            : this(keepWidth, keepHeight)
        {
            if (this.fixedBox.Child != null) {
                this.fixedBox.Remove(this.fixedBox.Child);
            }

            this.fixedBox.Add(child);
        }

        readonly CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// The other constructors chain here, so label, fixedBox and theming exist before their own
        /// bodies run.
        /// </summary>
        public FixedButton(bool keepWidth, bool keepHeight)
        {
            label = new Label();

            FixedBox button = new FixedBox(keepWidth, keepHeight);
            button.Add(label);

            this.fixedBox = button;
            base.Add(this.fixedBox);

            Initialize();
        }

        void Initialize()
        {
            VariableSubstitutionEngine engine = new VariableSubstitutionEngine();
            engine.Define("disabled", new List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
                new VariableMapping(null, "disabled"),
            });

            var themeHelper = new ThemeCssProvider(resourceString, engine);
            disposables.Add(themeHelper);

            themeHelper.ThemeWidget(this, "fixed_button");
            this.StyleContext.RemoveClass("themed_button");
        }

        public void RemoveBorder(){
            this.StyleContext.AddClass("no_border");
        }

        /// <summary>
        /// Hides Container.Add and keeps a single child in the inner box, replacing any existing
        /// one.
        /// </summary>
        public new void Add(Widget widget){
            if (this.fixedBox.Child != null) {
                this.fixedBox.Remove(this.fixedBox.Child);
            }

            this.fixedBox.Add(widget);
        }

        /// <summary>
        /// Only a widget held by the inner box is removed; any other widget is ignored.
        /// </summary>
        public new void Remove(Widget widget){
            if (this.fixedBox.Children.Contains(widget)) {
                this.fixedBox.Remove(widget);
            }
        }

        /// <summary>
        /// Setting 100 requests 100 for the button and 98 for the inner box. The getter returns the
        /// inner value, so reading it back gives 98.
        /// </summary>
        public int WidthRequest
        {
            get
            {
                return this.fixedBox.WidthRequest; 
            }
            set
            {
                base.WidthRequest = value;
                this.fixedBox.WidthRequest = value - 2;
            }
        }

        /// <summary>
        /// Same 2 px reduction as WidthRequest: setting 40 leaves the inner box at 38, which the
        /// getter returns.
        /// </summary>
        public int HeightRequest
        {
            get
            {
                return this.fixedBox.HeightRequest;
        
            }
            set
            {
                base.HeightRequest = value;
                fixedBox.HeightRequest = value - 2;
            }
        }

        public String Label { get { return this.label.Text; } set { this.label.Text = value; } }

        /// <summary>
        /// The subscription is returned to the caller, who must dispose it; the button does not
        /// track it.
        /// </summary>
        public IDisposable? Localize(String resourceId) => this.label?.Localize(resourceId);

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
