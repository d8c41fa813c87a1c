/*
 * Shows a bordered, clickable title box that opens the demo signals panel. Initialize places a
 * FixedSizedTextBox inside a horizontal box, SetupCss styles both through a ThemeCssProvider given
 * a VariableSubstitutionEngine, and CreateBindings ties the view's visibility to
 * DemoSignalsAvailable and localizes the title. Pointer enter and leave events switch the text box
 * between Prelight and Normal state so that its hover colour follows the whole box, and a
 * primary-button release executes ShowPanel. The CSS provider and the visibility binding live in
 * _disposables until Dispose.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.DemoSignals;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;

namespace GarraRio.GTK.DemoSignals
{
    public class DemoSignalsGroupView : EventBox
    {
        private readonly DemoSignalsGroupViewModel _viewModel;
        /// <summary>
        /// Holds the CSS provider and the visibility binding so that both are released in Dispose.
        /// </summary>
        private readonly CompositeDisposable _disposables;
        private FixedSizedTextBox _fixedSizedTextBox;
        private VariableSubstitutionEngine _variableSubstitutionEngine;

        private ThemeCssProvider _cssProvider;

        public DemoSignalsGroupView(DemoSignalsGroupViewModel viewModel)
        {
            _viewModel = viewModel;
            _disposables = [];

            Initialize();
            CreateBindings();
            // Called after the bindings are in place so that the visibility binding is already
            // attached when the view model is invalidated.
            _viewModel.Invalidate();
        }

        private void Initialize()
        {
            Margin = 0; // UpDownGroup style takes care of this...

            WidthRequest = UpDownGroupDimensions.NormalWidth;

            HBox hbox = new()
            {
                HeightRequest = UpDownGroupDimensions.SmallHeight,
                Margin = 0
            };

            // Middle ellipsizing keeps both ends of a long title readable, and MaxFontSize caps
            // the text at the medium font size.
            _fixedSizedTextBox = new FixedSizedTextBox
            {
                Valign = Align.Center,
                Halign = Align.Center,
                Hexpand = false,
                Vexpand = false,
                Ellipsize = Pango.EllipsizeMode.Middle,
                CropText = true,
                MaxFontSize = FontSizeVariables.MediumFontSize
            };
            
            // Expand is true but fill is false, so the text box is centred in the spare width
            // instead of being stretched across it.
            hbox.PackStart(_fixedSizedTextBox, true, false, 0);
            Add(hbox);

            SetupCss();
            // ShowAll makes the children visible; whether the view itself stays shown is then
            // decided by the DemoSignalsAvailable binding.
            ShowAll();
        }

        private void SetupCss()
        {
            _variableSubstitutionEngine = new VariableSubstitutionEngine();

            // Defines one variable, disabled, with a value mapped to GTK 3.18 and a fallback with
            // no version; GTK 3 before 3.20 calls this CSS state insensitive.
            _variableSubstitutionEngine.Define(
                "disabled",
                new List<VariableMapping>
                {
                    new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                    new VariableMapping(null, "disabled")
                });

            // The double-brace placeholders in this template are filled in by the provider
            // together with the substitution engine passed alongside it.
            _cssProvider = new ThemeCssProvider(@"
.hover_text_color:hover {
  color: {{UpDownGroupContainerHoverForegroundColor}};
}

.bordered_box {
  border-style: solid;
  border-width: 1px;
  border-color: {{UpDownGroupEnabledBorderColor}};
  color: {{UpDownGroupContainerEnabledForegroundColor}};
  border-radius: {{$largeCornerRadius}};
  background-image: none;
  background-color: {{UpDownGroupContainerEnabledBackgroundColor}};
}
", _variableSubstitutionEngine);
            
            _disposables.Add(_cssProvider);
            // The text box gets the font size and hover colour classes, while the event box itself
            // gets the border and background through bordered_box.
            _cssProvider.ThemeWidget(_fixedSizedTextBox, new[] { "velbebex_normal_font_size", "hover_text_color" }, false);
            _cssProvider.ThemeWidget(this, new[] { "bordered_box" }, false);
        }


        private void CreateBindings()
        {
            // Hides the whole box whenever DemoSignalsAvailable is false and shows it again when
            // it turns true.
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.DemoSignalsAvailable, visible => Visible = visible));
            _fixedSizedTextBox.LocalizeContentText("DemoSignals.Title");
        }

        protected override bool OnEnterNotifyEvent(EventCrossing evnt)
        {
            // Setting Prelight by hand makes the text box's :hover colour apply whenever the
            // pointer is anywhere over the bordered box, not only over the text.
            _fixedSizedTextBox.StyleContext.State = StateFlags.Prelight;
            return base.OnEnterNotifyEvent(evnt);
        }

        protected override bool OnLeaveNotifyEvent(EventCrossing evnt)
        {
            // Restores Normal so that the hover colour goes away once the pointer leaves the box.
            _fixedSizedTextBox.StyleContext.State = StateFlags.Normal;
            return base.OnLeaveNotifyEvent(evnt);
        }

        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            // Returning false for other buttons lets the event keep propagating, while a handled
            // primary click returns true to stop it.
            if (evnt.Button != 1)
            {
                return false;
            }

            // ShowPanel is executed with a null parameter.
            _viewModel.ShowPanel.Execute(null);
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
