/*
 * A GTK toolbar widget that shows a buffer caption, the current buffer index and a total-count
 * text inside a plus/minus control whose buttons run the view model's Previous and Next. The
 * constructor builds and themes the widgets, then wires view-model bindings and events, then calls
 * Invalidate so the new subscriptions receive current values. Every binding, the plus/minus group
 * and the theme provider go into one CompositeDisposable, which Dispose releases after unhooking
 * the three handlers on the label area. A primary click on the labels runs ShowPanel, and pointer
 * enter and leave toggle prelight on the value labels so the hover CSS applies.
 */
using System;
using System.Collections.Generic;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Toolbars;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System.Reactive.Disposables;

namespace GarraRio.GTK.Toolbars
{
    public class WaveformBufferToolbarView : HBox
    {
        private readonly WaveformBufferToolbarViewModel _viewModel;
        /// <summary>
        /// Collects every subscription plus the plus/minus group and theme provider, so a single
        /// Dispose call in Dispose(bool) releases them all.
        /// </summary>
        private readonly CompositeDisposable _disposer = new CompositeDisposable();
        private Label _bufferLabel;
        private Label _currentBuffer;
        private Label _totalBuffer;
        private EventBox _bufferHolderBox;
        private PlusMinusGroup _plusMinusBox;

        public WaveformBufferToolbarView(WaveformBufferToolbarViewModel viewModel)
        {
            _viewModel = viewModel;

            // Order matters: AttachEvents uses the widgets BuildControl creates, and Invalidate
            // runs last so the freshly attached bindings get the current state.
            BuildControl();
            AttachEvents();
            _viewModel.Invalidate();

            Halign = Align.Start;
            Hexpand = false;
        }

        private void BuildControl()
        {
            // Homogeneous with zero spacing, so the three labels share the height equally.
            var bufferHolderContainer = new VBox(true, 0);

            _bufferLabel = new Label("bufferLabel")
            {
                Valign = Align.Fill,
                Vexpand = false,
                MarginTop = 2,
            };

            bufferHolderContainer.PackStart(_bufferLabel, true, true, 0);

            _currentBuffer = new Label("bufferCurrent")
            {
                Valign = Align.Fill,
                Vexpand = true,
                MarginTop = 4,
            };

            bufferHolderContainer.PackStart(_currentBuffer, true, true, 0);

            _totalBuffer = new Label("bufferTotal")
            {
                Valign = Align.Fill,
                Vexpand = false,
            };

            bufferHolderContainer.PackStart(_totalBuffer, true, true, 0);

            // The EventBox lets the label stack receive the button-release and enter/leave events
            // wired in AttachEvents.
            _bufferHolderBox = new EventBox
            {
                Child = bufferHolderContainer,
            };

            // The label box becomes the content of the plus/minus group, whose two buttons are
            // tied to the view model's Previous and Next commands.
            _plusMinusBox = new PlusMinusGroup(_bufferHolderBox, _viewModel.Previous, _viewModel.Next, 20, 11, true, false)
            {
                Halign = Align.Fill,
                Hexpand = true,
                WidthRequest = 120,
                HeightRequest = 52,
            };

            _disposer.Add(_plusMinusBox);

            Add(_plusMinusBox);
            
            var engine = new VariableSubstitutionEngine();

            // Gives the {{$disabled}} token in CustomTheme a GTK-version-dependent value: the
            // mapping tied to 3.18 yields "insensitive", while the mapping with no version yields
            // "disabled".
            engine.Define("disabled", new List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3, 18, null), "insensitive"),
                new VariableMapping(null, "disabled"),
            });

            var headerTheme = new ThemeCssProvider(CustomTheme, engine);
            _disposer.Add(headerTheme);

            headerTheme.ThemeWidget(_bufferLabel, new[] { "title_label_colour" }, false);
            headerTheme.ThemeWidget(_totalBuffer,
                new[] { "velbebex_extra_small_font_size", "editablefield_label_colour" },
                false);
            headerTheme.ThemeWidget(_currentBuffer,
                new[] { "velbebex_large_font_size", "editablefield_label_colour" },
                false);
        }

        /// <summary>
        /// CSS template: {{$name}} tokens are filled by the substitution engine, and the other
        /// {{...}} tokens are left for ThemeCssProvider to resolve.
        /// </summary>
        private static string CustomTheme => "\r\n" +
            ".title_label_colour {\r\n" +
            "  color: {{UpDownGroupContainerEnabledTitleColor}};\r\n" +
            "  font-size: {{$mediumFont}};\r\n" +
            "}\r\n" +
            "\r\n" +
            ".title_label_colour:{{$disabled}} {\r\n" +
            "  color: {{UpDownGroupContainerDisabledTitleColor}};\r\n" +
            "}\r\n" +
            "\r\n" +
            ".editablefield_label_colour:{{$disabled}} {\r\n" +
            "  color: {{UpDownGroupContainerDisabledForegroundColor}};\r\n" +
            "}\r\n" +
            "\r\n" +
            ".editablefield_label_colour:hover {\r\n" +
            "  color: {{UpDownGroupContainerHoverForegroundColor}};\r\n" +
            "}\r\n";

        private void AttachEvents()
        {
            // Each binding returns a disposable that goes into _disposer, so updates stop when the
            // view is disposed.
            _disposer.Add(_viewModel.AttachMethodUp(() => _viewModel.IsAvailable, Available));
            _disposer.Add(_viewModel.AttachMethodUp(() => _viewModel.IsPanelOpen, NewSelectedState));
            _disposer.Add(_bufferLabel.Localize("CommonTerms.Buffer", false));
            // The total text is a localized string that takes NumberElements from the view model
            // as its value.
            _disposer.Add(_totalBuffer.Localize("Toolbars.CircularBufferTextBox", _viewModel, () => _viewModel.NumberElements));
            _disposer.Add(_plusMinusBox.AttachPropertyUp(_viewModel, () => _plusMinusBox.Sensitive, () => _viewModel.IsAvailable));
            _disposer.Add(_currentBuffer.AttachPropertyUp(_viewModel, () => _currentBuffer.Text, () => _viewModel.CurrentIndex));
            _disposer.Add(_viewModel.AttachMethodUp(() => _viewModel.Visible, NewVisibility));

            _bufferHolderBox.ButtonReleaseEvent += BufferHolderBoxOnButtonReleaseEvent;
            _bufferHolderBox.EnterNotifyEvent += WidgetThemingOnEnterNotifyEvent;
            _bufferHolderBox.LeaveNotifyEvent += WidgetThemingOnLeaveNotifyEvent;
        }

        /// <summary>
        /// Assigning Normal replaces the labels' whole state set, which undoes the prelight that
        /// the enter handler set.
        /// </summary>
        private void WidgetThemingOnLeaveNotifyEvent(object o, LeaveNotifyEventArgs args)
        {
            _currentBuffer.StyleContext.State = StateFlags.Normal;
            _totalBuffer.StyleContext.State = StateFlags.Normal;
        }

        /// <summary>
        /// The pointer crosses the EventBox, not the labels, so prelight is set on the value labels
        /// here to trigger the :hover rule in CustomTheme.
        /// </summary>
        private void WidgetThemingOnEnterNotifyEvent(object o, EnterNotifyEventArgs args)
        {
            _currentBuffer.StyleContext.State = StateFlags.Prelight;
            _totalBuffer.StyleContext.State = StateFlags.Prelight;
        }

        private void Available(bool isAvailable)
        {
            _plusMinusBox.Sensitive = isAvailable;
        }

        private void BufferHolderBoxOnButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            // Only a release of button 1 opens the panel; releases of any other button are
            // ignored.
            if (args.Event.Button != 1)
            {
                return;
            }

            _viewModel.ShowPanel.Execute(null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are removed before the disposables are released, so no event reaches a
                // half-disposed view.
                _bufferHolderBox.ButtonReleaseEvent -= BufferHolderBoxOnButtonReleaseEvent;
                _bufferHolderBox.EnterNotifyEvent -= WidgetThemingOnEnterNotifyEvent;
                _bufferHolderBox.LeaveNotifyEvent -= WidgetThemingOnLeaveNotifyEvent;


                _disposer.Dispose();
            }

            base.Dispose(disposing);
        }

        private void NewSelectedState(bool isSelected)
        {
            // The passed flag is not used; IsPanelOpen is read again from the view model.
            _plusMinusBox.SetSelectedState(_viewModel.IsPanelOpen);
        }

        private void NewVisibility(bool obj)
        {
            // Shows or hides the whole toolbar to follow the view model's Visible value.
            Visible = obj;
        }
    }
}
