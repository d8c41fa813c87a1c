/*
 * Shows one reference-waveform channel as a compact bordered row, with a tinted icon on the left
 * and the channel name on the right, ellipsized in the middle. The constructor builds the widgets
 * and themed CSS, then subscribes to the view model's Colour and VirtualChannelName so that each
 * change updates the icon tint and the text box. Releasing the primary mouse button runs the view
 * model's ShowPanel command. The icon, the CSS provider and both subscriptions share one
 * CompositeDisposable, which is released on Dispose.
 */
using System;
using System.Linq.Expressions;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using GarraRio.GTK.Interfaces;
using GarraRioViews;
using Gdk;
using Gtk;
using Pango;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Drawing;
using Velbebex.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ReferenceWaveforms;
using Color = Velbebex.Common.Types.Drawing.Color;
using EllipsizeMode = Pango.EllipsizeMode;

namespace GarraRio.GTK.ReferenceWaveforms
{
    public class ReferenceWaveformGroupView : Gtk.EventBox, IVirtualChannelView
    {
        /// <summary>
        /// Template CSS whose {{...}} placeholders are filled by the substitution engine set up in
        /// ReBuildStyleEngine. bordered_box is the class applied to the whole view.
        /// </summary>
        private const string StyleSheet =
            "\r\n.crv_normal_text {\r\n  font-size: {{$largeFont}};\r\n  font-stretch: ultra-condensed;\r\n}\r\n" +
            ".crv_large_text {\r\n  font-size: {{$largeFont}};\r\n  font-stretch: ultra-condensed;\r\n}\r\n\r\n" +
            ".bordered_box {\r\n  border-style: solid;\r\n  border-width: 1px;\r\n  border-color: {{UpDownGroupEnabledBorderColor}};\r\n" +
            "  color: {{UpDownGroupContainerEnabledForegroundColor}};\r\n  border-radius: {{$largeCornerRadius}};\r\n" +
            "  background-image: none;\r\n  background-color: {{UpDownGroupContainerEnabledBackgroundColor}};\r\n}\r\n";

        private readonly ReferenceWaveformGroupViewModel _viewModel;
        private readonly System.Reactive.Disposables.CompositeDisposable _compositeDisposable;
        private FixedSizedTextBox _textEntry;
        private VariableSubstitutionEngine _variableSubstitutionEngine;
        private ThemeCssProvider _themedCssProvider;
        private ThemedImage _iconImage;

        public ReferenceWaveformGroupView(ReferenceWaveformGroupViewModel vm)
        {
            _viewModel = vm;
            _compositeDisposable = new System.Reactive.Disposables.CompositeDisposable();
            // The widgets must exist before SetBindings, because the binding handlers write
            // straight into _iconImage and _textEntry.
            AddComponents();
            SetBindings();
            // Runs after the bindings are attached, so any change notifications it raises reach
            // OnIconColorChanged and OnNameChanged.
            _viewModel.Invalidate();
        }

        private void AddComponents()
        {
            this.Margin = 0;
            this.WidthRequest = UpDownGroupDimensions.NormalWidth;
            int iconMargin = 10;
            int textEntryMargin = 10;

            HBox box = new HBox()
            {
                HeightRequest = UpDownGroupDimensions.SmallHeight
            };
            box.Margin = 0;


            // The icon's tint is not fixed here; OnIconColorChanged sets it from the view model's
            // Colour.
            _iconImage = new ThemedImage("IconsImages.General_RefWaveformAddedChannel_alpha_64x64", false, 16, 16)
            {
                MarginLeft = iconMargin
            };
            _compositeDisposable.Add(_iconImage);
            
            
            // Width left for the name after the icon margin, a further 20 pixels and the text
            // margin: NormalWidth - 5 + 1 - 40. A NormalWidth of 200 would leave 156 pixels.
            int maxTextboxWidth = UpDownGroupDimensions.NormalWidth - 5 + 1 - (iconMargin + 20 + textEntryMargin);
                
            // WidthRequest and MaxWidth are both pinned to that width and long names are cropped
            // in the middle, so a long name does not widen the row.
            _textEntry = new FixedSizedTextBox
            {
                Valign = Align.Center,
                Halign = Align.Center,
                Hexpand = false,
                Vexpand = false,
                WidthRequest = maxTextboxWidth,
                MarginRight = textEntryMargin,
                Ellipsize = EllipsizeMode.Middle,
                CropText = true,
                MaxWidth = maxTextboxWidth,
                MaxFontSize = FontSizeVariables.FixedTextMaxFontSize
            };

            // The icon is packed from the start and the name from the end, so any spare width
            // falls between them.
            box.PackStart(_iconImage, false, false, 0);
            box.PackEnd(_textEntry, false, false, 0);
            this.Add(box);
            
            // Creates _themedCssProvider, which the two ThemeWidget calls below depend on.
            ReBuildStyleEngine();
            
            _themedCssProvider.ThemeWidget(_textEntry, "velbebex_normal_font_size", false);
            _themedCssProvider.ThemeWidget(this, new[] { "bordered_box" }, false);
            
            _compositeDisposable.Add(_themedCssProvider);
            this.ShowAll();
        }

        private void ReBuildStyleEngine()
        {
            if (_variableSubstitutionEngine == null)
            {
                _variableSubstitutionEngine = new VariableSubstitutionEngine();
            }

            // The disabled variable gets two candidate mappings: insensitive, tied to GTK 3.18,
            // and disabled, with no version.
            _variableSubstitutionEngine.Define("disabled", new System.Collections.Generic.List<VariableMapping>()
            {
                new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
                new VariableMapping(null, "disabled"),
            });
            // The first call creates the provider and returns. Later calls reload the sheet into
            // the existing provider instead of creating another one.
            if (_themedCssProvider == null)
            {
                _themedCssProvider = new ThemeCssProvider(StyleSheet, _variableSubstitutionEngine);
                return;
            }
            _themedCssProvider.LoadCss(StyleSheet);
        }

        private void SetBindings()
        {
            _compositeDisposable.Add(_viewModel.AttachMethodUp(() => _viewModel.Colour, new Action<Color>(OnIconColorChanged)));
            _compositeDisposable.Add(_viewModel.AttachMethodUp(() => _viewModel.VirtualChannelName, new Action<string>(OnNameChanged)));
        }

        /// <summary>
        /// Only button 1 opens the panel. Returning false for other buttons leaves the event
        /// unhandled so GTK keeps propagating it.
        /// </summary>
        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            if (evnt.Button != 1)
            {
                return false;
            }
            _viewModel.ShowPanel.Execute(null);
            return true;
        }

        /// <summary>
        /// Owned resources are released only when disposing is true; the base EventBox is disposed
        /// in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnIconColorChanged(Color color)
        {
            _iconImage.PredeterminedColor = color;
        }

        private void OnNameChanged(string name)
        {
            _textEntry.ContentText = name;
        }

        public int ChannelIndex => _viewModel.ChannelIndex;
    }
}
