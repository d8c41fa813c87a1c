/*
 * Builds one themed button for a multi-state strip and keeps its selection in step with a boolean
 * property of a view model, in both directions. The button shows either an image or a caption,
 * chosen by what the resource id resolves to. The constructor reads the property once, subscribes
 * to the view model's change notifications on the main scheduler, and then applies the style.
 * IsSelectedPropertyChange writes the button's own selection back to the property. The CSS comes
 * from a template whose border widths and corner radii are filled in from the button's position
 * flags. State changes swap border and text classes through ApplyClass, so only one class per
 * category stays on a widget.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using GLib;
using Gtk;
using Velbebex.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;
using Action      = System.Action;
using BindingFlags= System.Reflection.BindingFlags;
using Expression  = System.Linq.Expressions.Expression;
using MemberExpression = System.Linq.Expressions.MemberExpression;
using Observable  = System.Reactive.Linq.Observable;
using PropertyInfo= System.Reflection.PropertyInfo;
using ICommand    = System.Windows.Input.ICommand;


namespace GarraRio.GTK.Controls.MultiState
{
    public class MultiStateButton<TViewModel> : ThemedGridButton 
        where TViewModel : ViewModelBase
    {
        #region -  fields & constants  -

        /// <summary>
        /// Both services are taken from the IoC container when the instance is created;
        /// synchronizer supplies the main scheduler that the view-model subscription observes on.
        /// </summary>
        private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
        private readonly Localizer     localizer    = VelbebexIoC.Default.Resolve<Localizer>();
        /// <summary>
        /// Set only when the selection expression's body is a property access; otherwise it stays
        /// null, which turns off both the initial read in the constructor and the write-back in
        /// IsSelectedPropertyChange.
        /// </summary>
        private readonly PropertyInfo  isSelectedProperty;
        private readonly TViewModel    viewModel;
        /// <summary>
        /// Null unless the resource id resolves to image bytes; OnStateChanged updates icon states
        /// only when it is set.
        /// </summary>
        private readonly ThemedImage   themedImage;
        /// <summary>
        /// Starts as an unattached instance and is replaced in the constructor only when a caption
        /// is shown, so it is never null and SetupStyle and OnSizeAllocated have an object to work
        /// on even for image buttons or a null resource id.
        /// </summary>
        private readonly FixedSizedTextBox captionTextBox = new FixedSizedTextBox();
        
        /// <summary>
        /// Uppercase placeholders for border widths and radii are replaced by PrepareStyleTemplate,
        /// while the double-brace color names and the $disabled pseudo-class are left for the theme
        /// provider and its substitution engine. CSS border-width order is top, right, bottom,
        /// left, so right and bottom are fixed at 1px and only top and left vary.
        /// </summary>
        private const string StyleTemplate = @"
@define-color ptib_fg_normal {{MultiStateNormalForegroundColor}};
@define-color ptib_fg_pressed {{MultiStatePressedForegroundColor}};
@define-color ptib_fg_disabled {{MultiStateDisabledForegroundColor}};
@define-color ptib_fg_selected {{MultiStateSelectedForegroundColor}};
@define-color ptib_fg_hover {{MultiStateHoverForegroundColor}};

@define-color ptib_bg_normal {{MultiStateNormalBackgroundColor}};
@define-color ptib_bg_pressed {{MultiStatePressedBackgroundColor}};
@define-color ptib_bg_disabled {{MultiStateDisabledBackgroundColor}};
@define-color ptib_bg_selected {{MultiStateSelectedBackgroundColor}};
@define-color ptib_bg_hover {{MultiStateHoverBackgroundColor}};

@define-color ptib_border_normal {{MultiStateNormalBorderColor}};
@define-color ptib_border_disabled {{MultiStateDisabledBorderColor}};

.ptib_button {
  border-width: BORDER_TOP_WIDTH 1px 1px BORDER_LEFT_WIDTH;
  border-style: solid;
  padding: 4px;
}

.ptib_button:hover,
.ptib_button:hover *{
  color: @ptib_fg_hover;
  background-color: @ptib_bg_hover;
  background-image: none;
}

.ptib_button:active,
.ptib_button:active * {
  color: @ptib_fg_pressed;
  background-color: @ptib_bg_pressed;
  background-image: none;
}

.ptib_button:{{$disabled}},
.ptib_button:{{$disabled}} * {
  color: @ptib_fg_disabled;
  background-color: @ptib_bg_disabled;
  background-image: none;
}

.ptib_selected {
  border-width: BORDER_TOP_WIDTH 1px 1px BORDER_LEFT_WIDTH;
  border-style: solid;
  padding: 4px;
  color: @ptib_fg_selected;
  background-color: @ptib_bg_selected;
}

.ptib_selected:hover {
  color: @ptib_fg_hover;
  background-color: @ptib_bg_hover;
  background-image: none;
}

.ptib_selected:active,
.ptib_selected:active * {
  color: @ptib_fg_pressed;
  background-color: @ptib_bg_pressed;
  background-image: none;
}

.ptib_selected:{{$disabled}},
.ptib_selected:{{$disabled}} * {
  color: @ptib_bg_disabled;
  background-color: @ptib_fg_disabled;
  background-image: none;
}

.msb_button  {
  border-width: BORDER_TOP_WIDTH 1px 1px BORDER_LEFT_WIDTH;
  border-style: solid;
  border-radius: TOP_LEFT_RADIUS TOP_RIGHT_RADIUS BOTTOM_RIGHT_RADIUS BOTTOM_LEFT_RADIUS;
  padding: 0px;
}

.msb_normal_text:{{$disabled}} {
  color: {{MultiStateDisabledForegroundColor}};
}

.msb_selected_text:{{$disabled}} {
  color: {{MultiStateDisabledBackgroundColor}};
}

.disabled_border {
  border-color: @ptib_border_disabled;
}

.enabled_border {
  border-color: @ptib_border_normal;
}
";
        /// <summary>
        /// Position flags supplied by the owning list; they decide which borders and rounded
        /// corners the style template receives.
        /// </summary>
        private readonly bool                  isFixedSize;
        private readonly bool                  isFirstChild;
        private readonly bool                  isLastChild;
        private readonly bool                  isLeft;
        private readonly bool                  isRight;
        private readonly bool                  isTop;
        private readonly bool                  isBottom;
        private readonly MultiStateListOrientation orientation;

        #endregion - fields & constants -

        /// <summary>
        /// The selection expression must have a member access as its body, such as vm =&gt;
        /// vm.IsChosen; any other body makes the cast below throw InvalidCastException when a view
        /// model is also given.
        /// </summary>
        public MultiStateButton(TViewModel vm, ICommand cmd, System.Linq.Expressions.Expression<Func<TViewModel,bool>> isSelectedExpression,
            string resourceId = null, bool isFirst = false, bool isLast = false, bool isLeft = false, bool isRight = false, bool isTop=false, bool isBottom = false, int width = -1, int height = -1, bool fixedSize = true, MultiStateListOrientation orientation = MultiStateListOrientation.Horizontal,
            bool isLocalized = true, int titleMargin = 0) : base(false, Align.Fill, Align.Fill)
        {
            viewModel = vm;
            isFixedSize = fixedSize;
            isFirstChild = isFirst;
            isLastChild = isLast;
            this.isLeft = isLeft;
            this.isRight = isRight;
            this.isTop = isTop;
            this.isBottom = isBottom;
            this.orientation = orientation;
            
            // A null command leaves the button without a command observer; the attachment's
            // disposable is kept in Disposable with the widget.
            if (cmd != null)
            {
                Disposable.Add(this.AttachObserver(cmd));
            }
                        
            if (viewModel != null && isSelectedExpression != null)
            { 
                // A field access yields a FieldInfo rather than a PropertyInfo, so the as cast
                // gives null and no binding is made.
                isSelectedProperty = ((MemberExpression)isSelectedExpression.Body).Member as PropertyInfo;
                
                if (isSelectedProperty != null)
                {
                    // The initial selection is copied before subscribing, so the button starts in
                    // the view model's current state.
                    this.Selected = (bool)isSelectedProperty.GetValue(viewModel);
                    // Only notifications naming this property pass the filter, and they are
                    // observed on the synchronizer's main scheduler before the widget is touched.
                    Disposable.Add(vm.WhenPropertyChanged.Where(a => a.Equals(isSelectedProperty.Name)).ObserveOn(synchronizer.MainScheduler).Subscribe( a =>
                    {
                        // A disposed view model is not read, so notifications that arrive after
                        // disposal are ignored.
                        if (!vm.IsDisposed)
                        {
                            this.IsSelected = (bool)isSelectedProperty.GetValue(viewModel);
                            // Re-running OnStateChanged refreshes the icon state and the border
                            // class for the new selection.
                            OnStateChanged(State);
                        }
                    }));
                }
            }
            
            ContentGrid.RowHomogeneous = true;
            
            if (resourceId != null)
            {
                // A resource stored as bytes is treated as an image; anything else becomes a
                // caption.
                if(localizer.GetObject(resourceId) is byte[] )
                {
                    themedImage = new ThemedImage(resourceId, width, height);
                    ContentGrid.Add(themedImage);
                    Disposable.Add(themedImage);
                }
                // With isLocalized the caption text is looked up from the resource id; otherwise
                // the next branch shows the id itself as literal text.
                if(themedImage == null && isLocalized)
                {
                    // MaxWidth is 4px less than the given width when a width is given or the size
                    // is not fixed, e.g. width 100 gives 96. With the default -1 and fixedSize
                    // true it starts at 10 until OnSizeAllocated sets it from the real allocation.
                    captionTextBox = new FixedSizedTextBox
                         {
                             Hexpand     = true,
                             Vexpand     = false,
                             Valign      = Align.Fill,
                             Halign      = Align.Fill,
                             Xalign      = .5f,
                             Yalign      = .5f,
                             CropText    = true,
                             MaxFontSize = GarraRioViews.FontSizeVariables.FixedTextMaxFontSize,
                             MaxWidth    = width > -1 || !fixedSize? width - 4 : 10,
                             Ellipsize   = Pango.EllipsizeMode.Middle,
                             MarginLeft  = titleMargin,
                             MarginRight = titleMargin
                         };
                    ContentGrid.Add(captionTextBox);
                    captionTextBox.LocalizeContentText(resourceId);
                }
                if(themedImage == null && !isLocalized)
                {
                    captionTextBox = new FixedSizedTextBox
                         {
                             Hexpand     = true,
                             Vexpand     = false,
                             Valign      = Align.Fill,
                             Halign      = Align.Fill,
                             Xalign      = .5f,
                             Yalign      = .5f,
                             CropText    = true,
                             MaxFontSize = GarraRioViews.FontSizeVariables.FixedTextMaxFontSize,
                             Ellipsize   = Pango.EllipsizeMode.Middle,
                             ContentText = resourceId,
                             MaxWidth    = width > -1 || !fixedSize? width - 4 : 10,
                         };
                    ContentGrid.Add(captionTextBox);
                }
            }

            // Must come after captionTextBox is set up, since the text style class is applied to the final
            // captionTextBox.
            SetupStyle();
        }

        /// <summary>
        /// Only Normal consults IsSelected; Prelight, Active and Insensitive map to one icon state
        /// whether or not the button is selected. The border class is switched on every call, for
        /// caption buttons too, before the base handler runs.
        /// </summary>
        protected override void OnStateChanged(StateType previousState)
        {
            if (themedImage != null)
            {
                switch (State)
                {
                    case  StateType.Normal:
                        themedImage.CurrentState = IsSelected ? ThemedIconState.HighlightedNormal : ThemedIconState.Normal;
                        break;
                    case StateType.Prelight :
                        themedImage.CurrentState = ThemedIconState.HighlightedHover;
                        break;
                    case StateType.Active :
                        themedImage.CurrentState = ThemedIconState.HighlightedPressed;
                        break;
                    case StateType.Insensitive:
                        themedImage.CurrentState = ThemedIconState.Disabled;
                        break;
                }
            }
            ApplyClass(State == StateType.Insensitive ? "disabled_border" : "enabled_border", "border", this);
            base.OnStateChanged(previousState);
        }

        /// <summary>
        /// The comparison keeps a value the view model already holds from being written again, so a
        /// change that came in through the view-model subscription is not echoed back. Read-only
        /// properties are never written.
        /// </summary>
        protected override void IsSelectedPropertyChange()
        {
            if (isSelectedProperty != null && isSelectedProperty.CanWrite && ((bool)isSelectedProperty.GetValue(viewModel) != Selected))
            {
                isSelectedProperty.SetValue(viewModel, Selected);
            }
            // The text class and icon are refreshed whatever the source of the selection change.
            SelectTextStyle(IsSelected);
            OnStateChanged(State);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the top-left test reads IsFirstChild ||
        /// (IsLeft &amp;&amp; IsTop), so a first child gets a rounded top-left corner even when
        /// IsTop is false, and a last child gets the bottom-right one in the same way. Example:
        /// with only IsTop and IsRight set, the left border is 0px, the top border is 1px, and only
        /// the top-right corner is rounded.
        /// </summary>
        private string PrepareStyleTemplate()
        {
            // Each button always draws its own right and bottom edges, so left and top are drawn
            // only at the start of the strip or on an outer side; between two neighbours the
            // single line then comes from the earlier button.
            string buttonBorderLeft   =  IsFirstChild || IsLeft ? "1px" : "0px";
            string buttonBorderTop    =  IsFirstChild || IsTop  ? "1px" : "0px";

            int radius = GarraRioViews.NumericConstants.SmallPrecision;

            
            string buttonBorderTopLeftCorner     = IsFirstChild || IsLeft && IsTop  ? $"{radius}px" : "0px";
            string buttonBorderTopRightCorner    = IsTop && (IsRight || IsLastChild) ? $"{radius}px" : "0px";
            string buttonBorderBottomRightCorner = IsLastChild || IsBottom && IsRight? $"{radius}px" : "0px";
            string buttonBorderBottomLeftCorner  = IsBottom && (IsLeft || IsFirstChild) ? $"{radius}px"  : "0px";

            return StyleTemplate.Replace("BORDER_LEFT_WIDTH", buttonBorderLeft)
                    .Replace("BORDER_TOP_WIDTH" , buttonBorderTop)
                    .Replace("TOP_LEFT_RADIUS",   buttonBorderTopLeftCorner)
                    .Replace("TOP_RIGHT_RADIUS",  buttonBorderTopRightCorner)
                    .Replace("BOTTOM_RIGHT_RADIUS",  buttonBorderBottomRightCorner)
                    .Replace("BOTTOM_LEFT_RADIUS", buttonBorderBottomLeftCorner);
        }
        /// <summary>
        /// Must run after the caption is final. The first class reflects the selection at
        /// construction time; later changes in this class only swap the text and border classes.
        /// </summary>
        private void SetupStyle()
        {
            string[] classes = [Selected ? "ptib_selected" : NormalClass, "msb_button", "enabled_border"];

            VariableSubstitutionEngine engine = new VariableSubstitutionEngine();
            // $disabled in the template is resolved from these mappings: 'insensitive' is tied to
            // GTK 3.18 and 'disabled' is the entry without a version, matching the pseudo-class
            // renaming in later GTK 3 releases.
            engine.Define("disabled", new List<VariableMapping> {new(new GtkVersion(3,18), "insensitive"), new(null, "disabled")});
            
            GarraRioViews.ThemeCssProvider th = new GarraRioViews.ThemeCssProvider(PrepareStyleTemplate(), engine);
            // The provider is added to Disposable so that it lives as long as the button.
            th.ThemeWidget(this, classes, true);

            string substrate = Selected ? "msb_selected_text" : "msb_normal_text";
            // For image buttons this styles the unattached default caption instance, which is
            // never shown.
            th.ThemeWidget(captionTextBox, substrate, true);
            Disposable.Add(th);
        }
        /// <summary>
        /// Makes newClass the only class of its category on target. The other classes listed for
        /// that category in ThemeClassLookup are removed if present, then newClass is added.
        /// Example: category border with disabled_border removes enabled_border and adds
        /// disabled_border. An unknown category returns before anything is added.
        /// </summary>
        private void ApplyClass(string newClass,string textState, Widget target)
        {
            GarraRioViews.ThemeClassLookup.ClassesByCategory.TryGetValue(textState, out var classes);
            if (classes == null)
            {
                return;
            }
            foreach (var c in classes.Where(a => a != newClass))
            {
                if (target.StyleContext.ListClasses().Any(a => a == c))
                {
                    target.StyleContext.RemoveClass(c);
                }
            }
            target.StyleContext.AddClass(newClass);
        }

        /// <summary>
        /// The caption class follows the selection, using the text pair from ThemeClassLookup.
        /// </summary>
        private void SelectTextStyle(bool isSelected)
        {
            ApplyClass(isSelected ? "msb_selected_text" : "msb_normal_text", "text",  captionTextBox);
        }

        /// <summary>
        /// Position flags read by PrepareStyleTemplate when it builds the borders and radii.
        /// </summary>
        public bool IsFirstChild => isFirstChild;

        public bool IsLastChild => isLastChild;

        public bool IsLeft => isLeft;

        public bool IsRight => isRight;

        public bool IsTop => isTop;

        public bool IsBottom => isBottom;

        public MultiStateListOrientation Orientation => orientation;

        /// <summary>
        /// With a fixed size, the caption's width limit follows each allocation and stays 4px
        /// narrower: an allocation of 120 gives 116.
        /// </summary>
        protected override void OnSizeAllocated(Gdk.Rectangle allocation)
        {
            base.OnSizeAllocated(allocation);
            if(captionTextBox != null && isFixedSize)
            {
                captionTextBox.MaxWidth = allocation.Width - 4;
            }
        }
    }
}
