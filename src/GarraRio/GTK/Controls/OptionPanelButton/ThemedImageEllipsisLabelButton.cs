/*
 * Builds a button that shows a themed image with an ellipsized caption below it, single-line
 * unless multiLine is set, and keeps the caption text and icon state current. The base constructor
 * calls Initialize first, which creates the label. The constructor then stores its arguments, lays
 * out the image, spacers and label in the content grid in SetupContent, and hooks culture changes
 * in SetupBindings. Each culture change re-reads the caption from the localizer, and each state
 * change picks the image's icon state.
 */
using System;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers;


namespace GarraRio.GTK.Controls.OptionPanelButton
{
    public class ThemedImageEllipsisLabelButton : ThemedGridButton
    {
        #region -  fields & constants  -

        /// <summary>
        /// Not readonly, because it is assigned in Initialize, a method called from the base
        /// constructor, rather than in this class's constructor.
        /// </summary>
        private FixedSizedTextBox      label;
        private readonly string        labelResourceId;
        private readonly string        imageResourceId;
        private readonly PositionType  labelPosition;
        private readonly bool          isInverted;
        private readonly Align         gridVerticalAlign;
        private readonly Align         gridHorizontalAlign;
        private readonly int           imageWidth;
        private readonly int           imageHeight;
        private readonly bool          multiLine;
        /// <summary>
        /// Assigned once in SetupContent through the private setter of ThemedImage, and read
        /// afterwards by OnStateChanged and SetupBindings.
        /// </summary>
        private ThemedImage            themedImage;
        private readonly Localizer     localizer = VelbebexIoC.Default.Resolve<Localizer>();

        #endregion - fields & constants -

        #region -  constructor(s)  -

        /// <summary>
        /// imageWidth also sizes the label and the spacer under the image, so the default -1 gives
        /// a label limit of 5px. Only PositionType.Bottom is accepted for labelPosition.
        /// </summary>
        public ThemedImageEllipsisLabelButton(string labelResourceId, string imageResourceId, 
                                              PositionType labelPosition, bool isInverted, 
                                              int imageWidth = -1, int imageHeight = -1,
                                              Align gridVerticalAlign = Align.Center,
                                              Align gridHorizontalAlign = Align.Center,
                                              bool  multiLine = false) 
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
            this.multiLine = multiLine;
            // The base constructor has already called Initialize, so label exists here; this
            // re-applies the flag because multiLine was still false when Initialize ran.
            label.MultiLine = this.multiLine;
            
            SetupContent();
            SetupBindings();
        }

        #endregion -  constructor(s)  -

        #region -  method(s)  -

        protected override void Initialize()
        {
            // Runs from the base constructor, before the fields below the base call are assigned,
            // so multiLine is still false at this point.
            label = new FixedSizedTextBox
                     {
                         Ellipsize  = Pango.EllipsizeMode.End,
                         Hexpand = false,
                         Vexpand = false,
                         Yalign   = .5f,
                         Xalign   = .5f,
                         HeightRequest = 24,
                         MaxHeight    = 24,
                         MarginLeft = 0,
                         MaxFontSize = GarraRioViews.FontSizeVariables.DefaultFontSize,
                         CropText = true, 
                         MultiLine = multiLine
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

            // The caption limit is the image width plus one spacer on each side, e.g. 48 + 3 + 3 =
            // 54.
            label.MaxWidth = imageWidth + spacer + spacer;

            // The label is wrapped in a Layout sized from its own requests (HeightRequest 24 from
            // Initialize), and that wrapper, not the label, goes into the grid.
            Layout labelLayout = label.AddToLayout(label.WidthRequest, false, label.HeightRequest);

            //Start of the Grid 
            ContentGrid.Attach(layoutSpacerLeft  , 0, 0, 1, 1);
            // Grid plan: spacers in row 0 at columns 0 and 1, the image at column 2 row 1, the
            // label row below it spanning columns 1 to 3, and corner spacers in row 4 at columns 3
            // and 4.
            ContentGrid.Attach(layoutSpacerRight , 1, 0, 1, 1);
            ContentGrid.Attach(ThemedImage       , 2, 1, 1, 1);
            

            // Any other position throws after the image and spacers have already been created and
            // registered for disposal.
            switch (labelPosition)
            {
                case PositionType.Bottom:
                    Layout imageMiddleSpacer = new Layout(null, null) {WidthRequest = imageWidth, HeightRequest = 2};
                    Disposable.Add(imageMiddleSpacer);

                    // The spacer under the image is as wide as the image and fills row 2, which
                    // keeps the label one row lower.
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

            ShowAll();
             #endregion  content 
        }

        protected ThemedImage ThemedImage
        {
            get => themedImage;
            private set => themedImage = value;
        }

        /// <summary>
        /// Must run after SetupContent, since it reads label and ThemedImage; the first UpdateContent
        /// fills the caption before any culture change is reported.
        /// </summary>
        private void SetupBindings()
        {
            // Culture changes call the overload that ignores the culture and reloads the caption.
            Disposable.Add(localizer.CultureChanged.Subscribe(UpdateContent));
            UpdateContent();
            OnStateChanged(State);
            ThemedImage.QueueDraw();
        }

        private void UpdateContent()
        {
            label.ContentText = localizer.GetString(labelResourceId);
        }

        /// <summary>
        /// Only Normal looks at IsSelected; the other handled states each pick one icon state
        /// regardless, and unlisted states leave the icon as it was.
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

        /// <summary>
        /// Adapter that matches the CultureChanged callback signature and discards the culture.
        /// </summary>
        private void UpdateContent(System.Globalization.CultureInfo culture)
        {
            UpdateContent();
        }

        #endregion - method(s) -
    }
}
