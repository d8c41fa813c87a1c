/*
 * Shows a numeric entry framed by buttons wired to the view model's DownCommand and UpCommand, and
 * opens the entry's popup when the entry is clicked with the primary button. The entry sits inside
 * an event box so that clicks on it are caught. That box is handed to the plus/minus group, which
 * is the only child attached to the grid. Construction runs BuildUi, then BindCommands, then
 * Invalidate on the view model. Dispose detaches the click handler before releasing the composite
 * of controls, theme provider and bindings.
 */
#nullable enable

using System;
using System.Reactive.Disposables;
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
    public class PersistenceDecayTicksView : Grid
    {
        private readonly PersistenceDecayTicksViewModel _viewModel;
        private PlusMinusGroup _group;
        private CalculatorEntry<PersistenceDecayTicksViewModel> _entry;
        private EventBox _evtButton;

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
        /// <summary>
        /// Resolved from the default container when the view is created; it is used only to fetch
        /// the text passed to both number formats.
        /// </summary>
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);

        public PersistenceDecayTicksView(PersistenceDecayTicksViewModel vm)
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

            MarginTop = 10;

            // The first format fixes three SI decimal places and the second uses four significant
            // figures; both receive the same localized text.
            _entry = new CalculatorEntry<PersistenceDecayTicksViewModel>(_viewModel,
                vm => vm.CurrentValue,
                vm => vm.Range,
                NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => 3, _localizer.GetString("CommonTerms.--.--")),
                NumberFormatSignificantFigures.CreateSignificantFigures(() => 4, _localizer.GetString("CommonTerms.--.--")));
            _compositeDisposable.Add(_entry);

            _evtButton = new EventBox
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                Vexpand = true
            };

            // The entry's clicks reach the event box, which is what makes OnButtonReleased fire.
            _evtButton.Add(_entry);

            _evtButton.ButtonReleaseEvent += OnButtonReleased;

            // The event box holding the entry becomes the group's content; the down command is
            // passed before the up command.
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

            var themedCssProvider = new ThemedCssProvider();
            _compositeDisposable.Add(themedCssProvider);
            themedCssProvider.ThemeWidget(_entry);
            // Adds the medium font class to the entry on top of the themed styling.
            _entry.StyleContext.AddClass("velbebex_medium_font_size");
            Attach(_group, 0, 0, 1, 1);
        }

        /// <summary>
        /// Display the keyboard
        /// </summary>
        private void OnButtonReleased(object? sender, ButtonReleaseEventArgs evt)
        {
            // GDK numbers the primary button 1, so a release of the middle (2) or secondary (3)
            // button leaves the popup closed.
            if (evt.Event.Button != 1)
            {
                return;
            }
            
            _entry.ShowPopup();
        }


        private void BindCommands()
        {
            _compositeDisposable.Add(this.AttachPropertyUp(_viewModel,
                () => Visible, () => _viewModel.IsAvailable));

            // Only the group follows IsEnabled, but because the event box and entry are inside it,
            // clearing IsEnabled makes the whole control insensitive while the grid's visibility
            // still follows IsAvailable.
            _compositeDisposable.Add(_group.AttachPropertyUp(_viewModel,
                () => _group.Sensitive, () => _viewModel.IsEnabled));

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is detached before the composite disposes the entry and the group
                // that contain the event box.
                _evtButton.ButtonReleaseEvent -= OnButtonReleased;
                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
