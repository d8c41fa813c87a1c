/*
 * Shows a localized caption above a numeric entry framed by buttons wired to the view model's
 * DownCommand and UpCommand, stacked in two rows of a single-column grid. A primary-button click
 * on the entry opens its popup through an enclosing event box, which is handed to the plus/minus
 * group. Construction runs BuildUi, BindCommands and then Invalidate on the view model, so the
 * bindings are in place when the values arrive. Visibility of the grid follows IsAvailable and
 * sensitivity of the grid follows IsEnabled. The label, the entry, the group, the theme provider
 * and the bindings are all released through one composite.
 */
#nullable enable

using System;
using System.Reactive.Disposables;
using Gio;
using Gtk;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Persistence;
using GarraRio.GTK.Controls;
using Timer = System.Timers.Timer;
using Velbebex.ViewModels.Helpers;
using Velbebex.ViewModels.LeftNavigation;
using Settings = Velbebex.Common.Types.Configuration.Settings;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Definitions;
using System.Timers;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.Persistence
{
    public class PersistenceDecayedIntensityView : Grid
    {
        private readonly PersistenceDecayedIntensityViewModel _viewModel;
        private CalculatorEntry<PersistenceDecayedIntensityViewModel> _entry;
        private EventBox _evtButton;
        private PlusMinusGroup _group;
        private Label _label;

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        public PersistenceDecayedIntensityView(PersistenceDecayedIntensityViewModel vm)
        {
            _viewModel = vm;

            BuildUi();
            BindCommands();
            _viewModel.Invalidate();
        }

        private void BuildUi()
        {
            Valign = Align.Start;
            Vexpand = false;
            Halign = Align.Fill;
            Hexpand = true;
            MarginTop = 15;
            // Both rows share the single column, so the label and the group are given the same
            // width.
            ColumnHomogeneous = true;
            
            _label = new Label
            {
                Valign = Align.Start,
                Halign = Align.Start,
                HeightRequest = 15,
                MarginBottom = 5,
            };

            // The label is in the composite too, so it is disposed together with the other
            // controls.
            _compositeDisposable.Add(_label);

            // Zero SI decimal places and three significant figures, both sharing the same
            // localized text.
            _entry = new CalculatorEntry<PersistenceDecayedIntensityViewModel>(_viewModel,
                vm => vm.CurrentValue,
                vm => vm.Range,
                NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => 0, _localizer.GetString("CommonTerms.--.--")),
                NumberFormatSignificantFigures.CreateSignificantFigures(() => 3, _localizer.GetString("CommonTerms.--.--")));
            _compositeDisposable.Add(_entry);

            _evtButton = new EventBox
            {
                Halign = Align.Fill,
                Valign = Align.Fill,
                Hexpand = true,
                Vexpand = true,
            };

            // Clicks on the entry bubble up to this event box, which is the widget the release
            // handler listens on.
            _evtButton.Add(_entry);

            _evtButton.ButtonReleaseEvent += OnButtonReleased;

             // The group wraps the event box and the entry; the down command is passed before the
             // up command.
             _group = new PlusMinusGroup(_evtButton,
                _viewModel.DownCommand,
                _viewModel.UpCommand,
                UpDownGroupDimensions.ButtonWidth,
                UpDownGroupDimensions.PlusMinusButtonPanelImageSize,
                false,
                true)
            {
                HeightRequest = 22,
                Halign = Align.Fill,
                Hexpand = true,
            };
            _compositeDisposable.Add(_group);
                
            // Row 0 holds the caption and row 1 holds the stepper, both in column 0.
            Attach(_label, 0, 0, 1, 1);
            Attach(_group, 0, 1, 1, 1);

            var themedCssProvider = new ThemedCssProvider();
            _compositeDisposable.Add(themedCssProvider);
            themedCssProvider.ThemeWidget(_entry);
            _entry.StyleContext.AddClass("velbebex_medium_font_size");
            // The same provider themes both the entry and the caption.
            themedCssProvider.ThemeWidget(_label);
        }

        /// <summary>
        /// Display the keyboard
        /// </summary>
        private void OnButtonReleased(object? sender, ButtonReleaseEventArgs evt)
        {
            // Only the primary button (1) opens the popup; other buttons are ignored.
            if (evt.Event.Button != 1)
            {
                return;
            }
            
            _entry.ShowPopup();
        }

        private void BindCommands()
        {
            _compositeDisposable.Add(_label.Localize("Persistence.DecayedIntensityLabel", false));
            
            _compositeDisposable.Add(this.AttachPropertyUp(_viewModel,
                () => this.Visible, () => _viewModel.IsAvailable));
            
            // Unlike the ticks view, IsEnabled drives the whole grid here, so the caption is
            // greyed out together with the buttons and the entry.
            _compositeDisposable.Add(this.AttachPropertyUp(_viewModel,
                () => Sensitive, ()=> _viewModel.IsEnabled));

        }

        /// <summary>
        /// Handle correct removal of components
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detached before the composite disposes the widgets that hold the event box.
                _evtButton.ButtonReleaseEvent -= OnButtonReleased;
                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
