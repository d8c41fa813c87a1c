/*
 * Builds a button with a themed image above a wrapping, centred caption that is localized through
 * the label's own Localize binding. The base constructor calls Initialize to create the label. The
 * constructor then stores its arguments, places the image, spacers and label in the content grid,
 * and finally binds the caption and sets the first icon state. Later state changes pick the
 * image's icon state from the GTK state and the selection.
 */
using System;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.Services.Themes;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers;


namespace GarraRio.GTK.Controls.OptionPanelButton
{
    public class ThemedImageLabelButton : ThemedGridButton
    {
        #region -  fields & constants  -

        /// <summary>
        /// Not readonly, because it is created in Initialize, which runs from the base constructor
        /// rather than from this class's constructor.
        /// </summary>
        private Label                  label;
        private readonly string        labelResourceId;
        private readonly string        imageResourceId;
        private readonly PositionType  labelPosition;
        private readonly bool          isInverted;
        private readonly Align         gridVerticalAlign;
        private readonly Align         gridHorizontalAlign;
        private readonly int           imageWidth;
        private readonly int           imageHeight;
        /// <summary>
        /// Assigned once in SetupContent; OnStateChanged and SetupBindings read it after that.
        /// </summary>
        private ThemedImage            themedImage;

        #endregion - fields & constants -

        #region -  constructor(s)  -

        /// <summary>
        /// imageWidth also sets the label's width request and the width of the spacer under the
        /// image. Only PositionType.Bottom is accepted for labelPosition.
        /// </summary>
        public ThemedImageLabelButton(string labelResourceId, string imageResourceId, 
                                      PositionType labelPosition, bool isInverted, 
                                      int imageWidth = -1, int imageHeight = -1,
                                      Align gridVerticalAlign = Align.Center,
                                      Align gridHorizontalAlign = Align.Center) 
            : base(isInverted, gridVerticalAlign, gridHorizontalAlign)
        {
            this.labelResourceId = labelResourceId;
            this.imageResourceId = imageResourceId;
            this.labelPosition = labelPosition;
            this.isInverted = isInverted;
            this.gridVerticalAlign = gridVerticalAlign;
            this.gridHorizontalAlign = gridHorizontalAlign;
            this.imageHeight = imageHeight;
            this.imageWidth = imageWidth;

            SetupContent();
            SetupBindings();
        }

        #endregion -  constructor(s)  -

        #region -  method(s)  -

        protected override void Initialize()
        {
            // WordChar wrapping breaks at word boundaries and falls back to character breaks when
            // a single word is too wide, so a caption longer than the width request wraps onto
            // more lines.
            label = new Label
                 {
                     LineWrap = true,
                     LineWrapMode = Pango.WrapMode.WordChar,
                     Justify  = Justification.Center
                 };
            Disposable.Add(label);
        }
        
        private void SetupContent()
        {
            #region -  content  -

            var spacer = 3;
            // NoShowAll keeps the closing ShowAll from changing the image's visibility, so the
            // image is made visible here.
            ThemedImage = new ThemedImage(imageResourceId, isInverted, imageWidth, imageHeight) {Visible = true, NoShowAll = true};
            Disposable.Add(ThemedImage);

            Layout layoutSpacerLeft   = new Layout(null, null) {WidthRequest  = 2, HeightRequest = 2};
            Disposable.Add(layoutSpacerLeft);

            Layout layoutSpacerRight  = new Layout(null, null) {WidthRequest  = spacer, HeightRequest = 2};
            Disposable.Add(layoutSpacerRight);

            Layout layoutSpacerMiddle = new Layout(null, null) {WidthRequest = 2, HeightRequest = 2};
            Disposable.Add(layoutSpacerMiddle);

            ThemedImage.Valign = gridVerticalAlign;
            ThemedImage.Halign = gridHorizontalAlign;
            
            label.Halign = gridHorizontalAlign;

            // The label width request is the image width plus one spacer on each side (48 gives
            // 54). Its height request is fixed at 24, and the wrapper Layout uses the same 24.
            label.WidthRequest    = imageWidth + spacer + spacer;
            label.HeightRequest   = 24;

            Layout labelLayout = label.AddToLayout(label.WidthRequest, false, 24);
            
            //Start of the Grid 
            ContentGrid.Attach(layoutSpacerLeft  , 0, 0, 1, 1);
            // Grid plan: spacers in row 0 at columns 0 and 1, the image at column 2 row 1, the
            // label row spanning columns 1 to 3 below the image spacer, and corner spacers in row
            // 4 at columns 3 and 4.
            ContentGrid.Attach(layoutSpacerRight , 1, 0, 1, 1);
            ContentGrid.Attach(ThemedImage       , 2, 1, 1, 1);
            

            // Any other position throws after the image and spacers have already been created and
            // registered for disposal.
            switch (labelPosition)
            {
                case PositionType.Bottom:
                    Layout imageMiddleSpacer = new Layout(null, null) {WidthRequest = imageWidth, HeightRequest = 2};
                    Disposable.Add(imageMiddleSpacer);

                    ContentGrid.AttachNextTo(imageMiddleSpacer, ThemedImage, labelPosition, 1, 1);
                    ContentGrid.Attach(labelLayout, 1, 3, 3, 1);
                break;
                default:
                    throw new NotImplementedException("Please Implement other Label Positions");
            }

            // layoutSpacerRight is already attached at column 1, row 0, so this corner gets its own spacer.
            ContentGrid.Attach(new Layout(null, null) {WidthRequest = spacer, HeightRequest = 2}, 3, 4, 1, 1);
            ContentGrid.Attach(layoutSpacerMiddle, 4, 4, 1, 1);
            
            ContentGrid.Hexpand = true;
            
            StyleContext.AddClass(CorneredClass);
            StyleContext.AddClass(NormalClass);
            // Adds a smaller-font class on top of the cornered and normal classes from the base.
            StyleContext.AddClass("velbebex_small_font_size");
            
            ShowAll();
            #endregion  content 
        }

        protected ThemedImage ThemedImage
        {
            get => themedImage;
            private set => themedImage = value;
        }

        private void SetupBindings()
        {
            // The disposable returned by Localize is kept in Disposable, so the caption binding
            // ends with the widget. The following OnStateChanged sets the icon before any state
            // change has occurred.
            Disposable.Add(label.Localize(labelResourceId));
            OnStateChanged(State);
            ThemedImage.QueueDraw();
        }

        /// <summary>
        /// Only Normal looks at IsSelected; Prelight, Active and Insensitive each map to a single
        /// icon state, and unlisted states leave the icon unchanged before the base handler runs.
        /// </summary>
        protected override void OnStateChanged(StateType previousState)
        {
            switch (State)
            {
                case  StateType.Normal:
                    ThemedImage.CurrentState = IsSelected ? ThemedIconState.HighlightedNormal : ThemedIconState.Normal;
                    break;
                case  StateType.Prelight :
                    ThemedImage.CurrentState = ThemedIconState.HighlightedHover;
                    break;
                case  StateType.Active :
                    ThemedImage.CurrentState = ThemedIconState.HighlightedPressed;
                    break;
                case StateType.Insensitive:
                    ThemedImage.CurrentState = ThemedIconState.Disabled;
                    break;
            }
            base.OnStateChanged(previousState);
        }

        #endregion - method(s) -
    }
}
