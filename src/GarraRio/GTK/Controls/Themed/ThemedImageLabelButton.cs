/*
 * Extends the image button with a word-wrapped, localized label placed beside the current image on
 * the side given by labelPosition. Margins split into an outer padding, on the far edges of label
 * and image, and an image padding, on the image side facing the label. CollapseLabel hides the
 * label and gives that facing side the outer padding instead, RestoreLabel undoes this, and both
 * raise LabelCollapseChanged. The label's font size comes from a CSS rule built around the
 * labelSize name.
 */
using System;
namespace GarraRio.GTK.Controls.Themed
{
    using Gtk;
    using GarraRio.GTK.Helpers.Extensions;
    using GarraRioViews;
    using Velbebex.MVVM.GTK;

    public class ThemedImageLabelButton : ThemedImageButton
    {
        private Label _label;
        private readonly string _labelResourceId;
        private readonly PositionType _labelPosition;
        private readonly int _outerPadding;
        private readonly int _imagePadding;
        private readonly string _labelSize;
        private bool _labelCollapsed;
        private Action<bool> _labelCollapseChanged;
        public ThemedImageLabelButton(string labelResourceId, string imageResourceId, PositionType labelPosition, bool isInverted, int width = -1, int height = -1, Align gridVerticalAlign = Align.Center, Align gridHorizontalAlign = Align.Center, int outerPadding = 0, int imagePadding = 0, string labelSize = "mediumFont") : base(imageResourceId, isInverted, width, height, gridVerticalAlign, gridHorizontalAlign)
        {
            _labelResourceId = labelResourceId;
            _labelPosition = labelPosition;
            _outerPadding = outerPadding;
            _imagePadding = imagePadding;
            _labelSize = labelSize;
            ConfigureLabel();
        }

        private void ConfigureLabel()
        {
            // The label_size rule only applies once ThemeWidget below gives the label that class.
            var themer = new ThemeCssProvider(GetLabelSizeStyle(), null);
            _label = new Label { LineWrap = true, LineWrapMode = Pango.WrapMode.WordChar, Justify = Justification.Center };
            // The disposable from Localize is kept in Disposable and released with the button.
            Disposable.Add(_label.Localize(_labelResourceId, false));
            // The label is placed next to the image current at this point, in cell (0,0), the same
            // cell ReplaceImage later uses.
            ContentGrid.AttachNextTo(_label, ThemedImage, _labelPosition, 1, 1);
            ContentGrid.Hexpand = true;
            SetLabelMargin(_outerPadding);
            SetImageMargin(_imagePadding);
            themer.ThemeWidget(_label, "label_size", false);
            Disposable.Add(themer);
        }

        public void RestoreLabel()
        {
            _label.ShowAndEnableShowAll();
            SetImageMargin(_imagePadding);
            LabelCollapsed = false;
            // The event fires on every call, even when the label was already in that state.
            _labelCollapseChanged?.Invoke(LabelCollapsed);
        }

        public void CollapseLabel()
        {
            _label.HideAndDisableShowAll();
            // The image side that faced the label now gets the outer padding: for Left with
            // outerPadding 4 and imagePadding 2, MarginLeft goes from 2 to 4, matching
            // MarginRight.
            SetImageMargin(_outerPadding);
            LabelCollapsed = true;
            _labelCollapseChanged?.Invoke(LabelCollapsed);
        }

        public bool LabelCollapsed
        {
            get
            {
                return _labelCollapsed;
            }

            private set
            {
                _labelCollapsed = value;
            }
        }

        public event Action<bool> LabelCollapseChanged
        {
            add{_labelCollapseChanged += value;}
            remove{_labelCollapseChanged -= value;}
        }
        /// <summary>
        /// Sets the outer edges only: the label's edge away from the image and the image's edge
        /// away from the label.
        /// </summary>
        private void SetLabelMargin(int margin)
        {
            switch (_labelPosition)
            {
                case PositionType.Left:
                    _label.MarginLeft = margin;
                    ThemedImage.MarginRight = margin;
                    break;
                case PositionType.Right:
                    _label.MarginRight = margin;
                    ThemedImage.MarginLeft = margin;
                    break;
                case PositionType.Top:
                    _label.MarginTop = margin;
                    ThemedImage.MarginBottom = margin;
                    break;
                case PositionType.Bottom:
                    _label.MarginBottom = margin;
                    ThemedImage.MarginTop = margin;
                    break;
            }
        }

        private void SetImageMargin(int margin)
        {
            switch (_labelPosition)
            {
                case PositionType.Left:
                    ThemedImage.MarginLeft = margin;
                    break;
                case PositionType.Right:
                    ThemedImage.MarginRight = margin;
                    break;
                case PositionType.Top:
                    ThemedImage.MarginTop = margin;
                    break;
                case PositionType.Bottom:
                    ThemedImage.MarginBottom = margin;
                    break;
            }
        }

        private string GetLabelSizeStyle()
        {
            // With the default labelSize the rule reads font-size: {{$mediumFont}}.
            return "\r\n.label_size {\r\n  font-size: {{$" + _labelSize + "}}; } ";
        }
    }
}
