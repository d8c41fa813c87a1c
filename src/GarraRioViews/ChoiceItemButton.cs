/*
 * Multi-state choice button that shows a choice item's name in a fixed-size text box with a middle
 * ellipsis. The constructor builds the layout, applies the disabled-state CSS and binds name,
 * culture, selection and enabled state. It calls Invalidate on the view model last, once the
 * bindings exist. Name and culture changes both rerun SetText. Selection moves the text box
 * between msb_normal_text and msb_selected_text, and enablement sets the button's style state.
 * Everything created is added to the base class's Disposable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Gtk;
using Pango;
using Velbebex.Common;
using Velbebex.Common.Types;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Base;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRioViews
{
    /// <summary>
    /// Choice button showing the localized name of a channel source.
    /// </summary>
    internal sealed class ChoiceItemButton : MultiStateButton<SynchronizedChoiceItemViewModelBase>
    {
        private readonly Func<string, string>? _nameTransform;
        private readonly SynchronizedChoiceItemViewModelBase _vm;
        private readonly int _width;
        private readonly int _height;
        private FixedSizedTextBox _captureText;

        private readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        /// <summary>
        /// The base receives vm.Select and an IsSelected selector; the width is requested on the
        /// button, the grid, the event box and as the text box's MaxWidth.
        /// </summary>
        internal ChoiceItemButton(SynchronizedChoiceItemViewModelBase vm, int width, bool showDropdown = false, bool trailingDropINdicator = false, bool floatIcon = false, bool useSelectedStyle = false, int height = -1, Func<string, string?>? nameTransform = null) :
            base(vm, vm.Select, vvm => vvm.IsSelected, null, false, false, showDropdown, trailingDropINdicator, floatIcon, useSelectedStyle)
        {
            _vm = vm;
            _width = width;
            _height = height;
            WidthRequest = width;
            _nameTransform = nameTransform;

            // Must run before SetStyles and SetBindings, which both use _captureText.
            InitialiseElements();

            SetStyles();

            SetBindings();

            _vm.Invalidate();
        }

        private void InitialiseElements()
        {
            
            Hexpand = true;
            Vexpand = true;
            Valign = Align.Fill;
            Halign = Align.Fill;

            ContentGrid.Hexpand = true;
            ContentGrid.Vexpand = true;
            ContentGrid.Halign = Align.Fill;
            ContentGrid.Valign = Align.Fill;
            ContentGrid.Margin = 0;
            ContentGrid.WidthRequest = _width;
            // The default height of -1 leaves the height unrequested in GTK.
            ContentGrid.HeightRequest = _height;

            // CropText with a middle ellipsis keeps both the start and end of a long name, within
            // MaxWidth and the capped font size.
            _captureText = new FixedSizedTextBox
            {
                Hexpand = false,
                Vexpand = false,
                Valign = Align.Fill,
                Halign = Align.Fill,
                Xalign = 0.5f,
                Yalign = 0.5f,
                MaxWidth = _width,
                CropText = true,
                MaxFontSize = FontSizeVariables.FixedTextMaxFontSize,
                Ellipsize = EllipsizeMode.Middle
            };

            Disposable.Add(_captureText);

            var eb = new EventBox()
            {
                Hexpand = true,
                Vexpand = true,
                Valign = Align.Fill,
                Halign = Align.Fill,
                ResizeMode = ResizeMode.Immediate,
                WidthRequest = _width
            };
            eb.Add(_captureText);
            // The event box holds the text and sits in column 1, row 1 of the base content grid.
            ContentGrid.Attach(eb, 1, 1, 1, 1);
        }

        private void SetBindings()
        {
            // The new name is discarded, and SetText reads _vm.Name again so the same lookup or
            // transform applies.
            Disposable.Add(
                _captureText.AttachMethodUp(_vm,
                    () => _vm.Name,
                    (string _) => SetText()));

            // The CultureInfo lands in SetText's ignored parameter, so localized names are looked
            // up again in the new culture.
            Disposable.Add(Localizer.CultureChanged.Subscribe(SetText));

            Disposable.Add(
                _vm.AttachMethodUp(() => _vm.IsSelected,
                    (f) => SetStyleClass(f ? "msb_selected_text" : "msb_normal_text")));

            Disposable.Add(
                _vm.AttachMethodUp(() => _vm.IsEnabled,
                ConfigureSensitivity));
     
        }

        /// <summary>
        /// The unused optional parameter lets this method serve as both a plain call and the
        /// culture-change handler.
        /// </summary>
        private void SetText(CultureInfo? _ = null)
        {
            if (_nameTransform == null)
            {
                // Without a transform, the name is looked up under the Channel.Sources key; the
                // raw name is used if there is no such key (e.g. a decoder's name).
                _captureText.ContentText = Localizer.HasString("Channel.Sources." + _vm.Name) ? Localizer.GetString("Channel.Sources." + _vm.Name) : _vm.Name;
            }
            else
            {
                // A supplied transform replaces the localization lookup entirely.
                _captureText.ContentText = _nameTransform(_vm.Name);
            }
        }

        private void SetStyles()
        {
            var engine = new VariableSubstitutionEngine();
            // The pseudo-class is chosen per GTK version: the mapping tied to 3.18 gives
            // insensitive and the null-version mapping gives disabled. GTK renamed :insensitive to
            // :disabled in 3.20.
            engine.Define(
                "disabled",
                new List<VariableMapping>
                {
                    new VariableMapping(
                        new GtkVersion(3, 18, null),
                        "insensitive"),
                    new VariableMapping(
                        null,
                        "disabled")
                });

            var th =
                new ThemeCssProvider(_disabledElementsCss, engine);
            Disposable.Add(th);
            // The text box starts with the normal-text class; SetStyleClass swaps it when
            // selection changes.
            th.ThemeWidget(_captureText, new[] { "msb_normal_text" }, false);

        }

        private const string _disabledElementsCss = """

            .msb_normal_text:{{$disabled}} {
              color: {{MultiStateDisabledForegroundColor}};
            }

            .msb_selected_text:{{$disabled}} {
              color: {{MultiStateDisabledBackgroundColor}};
            }

            """;

        /// <summary>
        /// Every class SetStyleClass treats as mutually exclusive on the text box.
        /// </summary>
        private static readonly string[] _textLabelClasses =
        {
            "msb_normal_text",
            "msb_selected_text"
        };

        /// <summary>
        /// Removes every listed class other than the requested one before adding it, so at most one
        /// of them stays. Nothing happens when the text box has no style context.
        /// </summary>
        private void SetStyleClass(string styleClass)
        {
            if (_captureText.StyleContext is null)
            {
                return;
            }

            //remove
            foreach (var item in _textLabelClasses.Where(a => a != styleClass))
            {
                if (_captureText.StyleContext.ListClasses().Any(a => a == item))
                    _captureText.StyleContext.RemoveClass(item);
            }

            //add
            _captureText.StyleContext.AddClass(styleClass);

        }

        protected override void OnStateChanged(StateType state)
        {
            // Keeps the style state Insensitive while the view model is disabled, whatever state
            // GTK reports. After disposal the style context is left alone.
            if (_vm.IsEnabled == false && !Disposable.IsDisposed)
            {
                StyleContext.State = StateFlags.Insensitive;
            }
            base.OnStateChanged(state);
        }

        private void ConfigureSensitivity(bool isEnabled)
        {
            // Like OnStateChanged, this skips the style context once Disposable has been disposed.
            if (!Disposable.IsDisposed)
                StyleContext.State = isEnabled ? StateFlags.Normal : StateFlags.Insensitive;
        }


    }
}
