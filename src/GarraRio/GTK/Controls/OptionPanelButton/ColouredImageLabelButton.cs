/*
 * Builds a themed grid button that shows a localized picture with a localized caption, and can
 * swap the picture for a large localized text in the same grid cell. The constructor lays out the
 * grid first and only then assigns the resource ids and font sizes, because every setter writes
 * straight into the widgets that ConfigureLayout positions and Initialize creates. Each
 * resource-id setter looks its value up through the localizer, so assigning an id again refreshes
 * the shown text or image. ShowAlternateTitle switches which of the two overlapping widgets is
 * visible.
 */
using Gdk;
using GLib;
using Gtk;
using Pango;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services;
using GarraRioViews;

namespace GarraRio.GTK.Controls.OptionPanelButton;

public class ColouredImageLabelButton : ThemedGridButton
{
    private Gtk.Label titleLabel;
    private FixedSizedTextBox alternateTitleTextBox;
    private string labelResourceId;
    private string imageResourceId;
    private int fontSize;
    private int alternateTitleFontSize;
    private bool showAlternateTitle;
    private string alternateTitleResourceId;

    /// <summary>
    /// Only PositionType.Bottom puts the caption under the image; every other value, including Left
    /// and Right, places it above.
    /// </summary>
    private readonly PositionType labelPosition;

    // Store alignment and icon sizing as member variables to be able to reuse them for layout updates.
    // This is required to properly work within transient settings panels that allow for localization updates.
    private readonly Gtk.Align labelVerticalAlignment;
    private readonly Gtk.Align labelHorizontalAlignment;

    /// <summary>
    /// Used both to load the image at that size and to size the caption and the alternate text;
    /// with the default of -1 the caption width request becomes -1 + 3 + 3 = 5.
    /// </summary>
    private readonly int imageWidth;
    private readonly int imageHeight;

    private readonly Velbebex.MVVM.Resources.Localizer localizer = VelbebexIoC.Default.Resolve<Velbebex.MVVM.Resources.Localizer>(VelbebexIoC.DefaultInstanceName);

    public ColouredImageLabelButton(string labelResourceId, string imageResourceId, PositionType labelPosition, bool isInverted, int imageWidth = -1, int imageHeight = -1, Gtk.Align gridVerticalAlign = Gtk.Align.Center, Gtk.Align gridHorizontalAlign = Gtk.Align.Center, string alternateTitleResourceId = null) :
        base(isInverted, gridVerticalAlign, gridHorizontalAlign)
    {
        this.labelPosition = labelPosition;
        labelVerticalAlignment = gridVerticalAlign;
        labelHorizontalAlignment = gridHorizontalAlign;
        this.imageHeight = imageHeight;
        this.imageWidth = imageWidth;

        // Must run before the setters below: it needs ColourImage, titleLabel and
        // alternateTitleTextBox to exist already, and the setters then fill those same widgets.
        ConfigureLayout();

        LabelResourceId = labelResourceId;
        ImageResourceId = imageResourceId;

        // Each assignment restyles its widget through SetFontSize, so the caption and the
        // alternate title start with their own separate sizes.
        FontSize = (int) FontSizeVariables.ExtraSmallFontSize;
        AlternateTitleFontSize = (int) FontSizeVariables.LargeFontSize;
        AlternateTitleResourceId = alternateTitleResourceId;
    }

    protected Gtk.Image ColourImage { get; private set; }

    /// <summary>
    /// The image and the alternate text box share one grid cell, so only one of them is made
    /// visible here.
    /// </summary>
    public bool ShowAlternateTitle
    {
        get => showAlternateTitle;

        set
        {
            showAlternateTitle = value;
            if (value)
            {
                SetShowAlternateTitle();
            }
            else
            {
                SetHideAlternateTitle();
            }
        }
    }

    private void SetHideAlternateTitle()
    {
        alternateTitleTextBox.Hide();
        // NoShowAll is cleared first, otherwise ShowAll would skip the image, because Initialize
        // created it with NoShowAll set.
        ColourImage.NoShowAll = false;
        ColourImage.ShowAll();
    }

    private void SetShowAlternateTitle()
    {
        ColourImage.Hide();
        alternateTitleTextBox.ShowAll();
    }

    public string ImageResourceId
    {
        get => imageResourceId;

        set {
            imageResourceId = value;
            // The localized object is taken as raw image bytes and decoded at imageWidth by
            // imageHeight; a resource that is not a byte array reaches the Pixbuf constructor as
            // null.
            ColourImage.Pixbuf = new Pixbuf(localizer.GetObject(imageResourceId) as byte[], imageWidth, imageHeight);
        }
    }

    public string AlternateTitleResourceId
    {
        get => alternateTitleResourceId;

        set {
            alternateTitleResourceId = value;
            alternateTitleTextBox.ContentText = localizer.GetObject(value) as string;
        }
    }

    public string LabelResourceId
    {
        get => labelResourceId;

        set {
            labelResourceId = value;
            titleLabel.Text = localizer.GetObject(labelResourceId) as string;
        }
    }

    public int AlternateTitleFontSize
    {
        get => alternateTitleFontSize;
        set
        {
            alternateTitleFontSize = value;
            SetFontSize(value, alternateTitleTextBox);
        }
    }

    public int FontSize
    {
        get => fontSize;
        set
        {
            fontSize = value;
            SetFontSize(value, titleLabel);
        }
    }

    private void SetFontSize(int fontSizeArg, Gtk.Widget widget)
    {
        // For a size of 14 this yields the rule ".label { font-size: 14; }"; the doubled braces
        // are escapes in the interpolated verbatim string.
        string fontSizeString = $@"
.label {{
  font-size: {fontSizeArg.ToString()};
}}";
        using (ThemeCssProvider fontSizeProvider = new(fontSizeString, null))
        {
            // The widget's style is reset before the new provider is applied, and the provider
            // itself is disposed when the using block ends.
            widget.ResetStyle();
            fontSizeProvider.ThemeWidget(widget, "label", false);
        }
    }

    protected override void Initialize()
    {
        // Visible but with NoShowAll set, so the ShowAll at the end of ConfigureLayout does not
        // walk into it.
        ColourImage = new Gtk.Image()
        {
            Visible = true,
            NoShowAll = true  // Show only if enabled.
        };
        Disposable.Add(ColourImage);

        titleLabel = new Gtk.Label
        {
            LineWrap = true,
            LineWrapMode = Pango.WrapMode.WordChar,
            Justify = Justification.Center
        };
        Disposable.Add(titleLabel);

        alternateTitleTextBox = new FixedSizedTextBox
        {
            Hexpand = false,
            Vexpand = false,
            MultiLine = true,
            LineWrap = true,
            Wrap = true,
            SingleLineMode = false,
            LineWrapMode = Pango.WrapMode.WordChar,
            Justify = Justification.Center
        };
        Disposable.Add(alternateTitleTextBox);
    }

    void ConfigureLayout()
    {
        // Spacer cells: 2 by 2 pixel layouts on the left and right, and a 3 pixel wide one on top;
        // edgeWidth also pads the caption on both sides.
        int edgeWidth = 3;
        Gtk.Layout leftLayout = new(null, null)
        {
            WidthRequest = 2,
            HeightRequest = 2
        };
        Disposable.Add(leftLayout);
        Gtk.Layout topLayout = new(null, null)
        {
            WidthRequest = edgeWidth,
            HeightRequest = 2
        };
        Disposable.Add(topLayout);
        Gtk.Layout rightLayout = new(null, null)
        {
            WidthRequest = 2,
            HeightRequest = 2
        };
        Disposable.Add(rightLayout);

        ColourImage.Valign = labelVerticalAlignment;
        ColourImage.Halign = labelHorizontalAlignment;
        titleLabel.Halign = labelHorizontalAlignment;
        // The caption is the image width plus one edge on each side, e.g. 48 + 3 + 3 = 54 pixels,
        // and 24 pixels high; titleLayout wraps it at that size and is what gets attached to the
        // grid.
        titleLabel.WidthRequest = imageWidth + edgeWidth + edgeWidth;
        titleLabel.HeightRequest = 24;

        Gtk.Layout titleLayout = titleLabel.AddToLayout(titleLabel.WidthRequest, false, 24);

        alternateTitleTextBox.Halign = labelHorizontalAlignment;
        alternateTitleTextBox.Valign = labelVerticalAlignment;
        alternateTitleTextBox.WidthRequest = imageWidth;
        alternateTitleTextBox.HeightRequest = imageHeight;
        alternateTitleTextBox.MaxWidth = imageWidth;

        // Grid columns: 0 and 4 hold edge spacers, 1 the top spacer, 2 the image or the alternate
        // text, and the caption spans columns 1 to 3.
        ContentGrid.Attach(leftLayout, 0, 0, 1, 1);
        ContentGrid.Attach(topLayout, 1, 0, 1, 1);

        if (labelPosition == PositionType.Bottom)
        {
            // Image is shown first, title needs an extra layout to make sure that widget placement is correct.
            // Caption and image are two elements with the same shared location when they are shown next to each other.
            ContentGrid.Attach(ColourImage, 2, 1, 1, 1);
            ContentGrid.Attach(alternateTitleTextBox, 2, 1, 1, 1);
            Gtk.Layout extraLayout = new(null, null)
            {
                WidthRequest = imageWidth,
                HeightRequest = 2
            };
            Disposable.Add(extraLayout);
            // AttachNextTo with Bottom puts this image-wide, 2 pixel high spacer in row 2 directly
            // under the image, leaving a gap before the caption in row 3.
            ContentGrid.AttachNextTo(extraLayout, ColourImage, labelPosition, 1, 1);
            ContentGrid.Attach(titleLayout, 1, 3, 3, 1);
        }
        else
        {
            // The caption goes in row 1 and the shared image cell in row 3, leaving row 2 empty.
            ContentGrid.Attach(titleLayout, 1, 1, 3, 1);
            ContentGrid.Attach(ColourImage, 2, 3, 1, 1);
            ContentGrid.Attach(alternateTitleTextBox, 2, 3, 1, 1);
        }

        // Attached at row 4, below either arrangement, as the bottom-right corner spacer.
        ContentGrid.Attach(rightLayout, 4, 4, 1, 1);

        ContentGrid.Hexpand = true;
        // Aligns font size with other buttons
        StyleContext.AddClass(CorneredClass);
        StyleContext.AddClass(NormalClass);
        StyleContext.AddClass("velbebex_small_font_size");

        // Shows everything added above except the image, which keeps NoShowAll until the alternate
        // title is hidden.
        ShowAll();
    }
}
