/*
 * Lays out the digital pins panel in three parts. A header row holds the "enable" and "label"
 * captions, a grid holds one located item view per pin, and an Enable all / Disable all button
 * pair is bound to the view model's commands. The constructor builds, localises and styles the
 * widgets in that order, and only then calls Invalidate on the view model. All widgets,
 * localisations and command bindings are kept in one CompositeDisposable that is released in
 * Dispose.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.ViewModels.DigitalChannels.DigitalPin;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.DigitalChannels.DigitalPins
{
    /// <summary>
    /// Digital pins  view.
    /// </summary>
    public class DigitalPinsView : Grid
    {
        private readonly DigitalPinsViewModel _vm;
        private Label _pinEnableLabel;
        private Label _pinLabelLabel;
        private Grid _gridlPinsItems;
        private Grid _pinsControlGrid;
        private FixedButton _enableAll;
        private FixedButton _disableAll;

        // Capture anything that is disposable for the duration of the view.
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Static, so the locator is resolved from the IoC container once for all instances.
        /// </summary>
        private static readonly IViewLocator Locator = VelbebexIoC.Default.Resolve<IViewLocator>();

        /// <summary>
        /// Initialises a new instance of <see cref="DigitalPinsView"/>.
        /// </summary>
        public DigitalPinsView(DigitalPinsViewModel vm)
        {
            _vm = vm;

            BuildView();
            LocalizeView();
            ApplyStyle();

            // Runs only after the widgets, localisations and command bindings exist.
            _vm.Invalidate();
        }

        private void BuildView()
        {
            // Homogeneous columns split the width evenly across three columns, so the enable
            // caption takes one third and the label caption two thirds.
            ColumnHomogeneous = true;

            _pinEnableLabel = BuildLabel();
            _pinLabelLabel = BuildLabel();

            // Create each view for the pin items.
            _gridlPinsItems = new Grid { RowSpacing = 5 };

            // Pin i goes in row i. If the locator returns no widget for a pin, its row is left
            // empty rather than shifting later pins up.
            for (var i = 0; i < _vm.DigitalPins.Count; i++)
            {
                var digitalPin = _vm.DigitalPins[i];

                var pinItemView = Locator.CreateView(digitalPin.GetType(), digitalPin) as Widget;

                if (pinItemView != null)
                {
                    _gridlPinsItems.Attach(pinItemView, 0, i, 1, 1);
                    _disposables.Add(pinItemView);
                }
            }

            //Build the control buttons
            _enableAll = new FixedButton(true, true)
            {
                HeightRequest = 22,
                Valign = Align.Center,
                Halign = Align.Fill,
                MarginEnd = 3,
                MarginTop = 5
            };
            _disposables.Add(_enableAll);

            _disableAll = new FixedButton(true, true)
            {
                HeightRequest = 22,
                Valign = Align.Center,
                Halign = Align.Fill,
                MarginStart = 3,
                MarginTop = 5
            };
            _disposables.Add(_disableAll);

            // Homogeneous columns give the two buttons equal width. The 3-pixel end and start
            // margins leave a 6-pixel gap between them.
            _pinsControlGrid = new Grid {ColumnHomogeneous = true};
            _pinsControlGrid.Attach(_enableAll, 0, 0, 1, 1);
            _pinsControlGrid.Attach(_disableAll, 1, 0, 1, 1);

            // Structure the main layout
            Attach(_pinEnableLabel, 0, 0, 1, 1);
            Attach(_pinLabelLabel, 1, 0, 2, 1);
            Attach(_gridlPinsItems, 0, 1, 3, 1);
            Attach(_pinsControlGrid, 0, 2, 3, 1);
        }

        private Label BuildLabel()
        {
            return new Label
            {
                Halign = Align.Start,
                Hexpand = true,
                Valign = Align.End,
                HeightRequest = 15,
                MarginBottom = 5
            };
        }

        /// <summary>
        /// Must run after BuildView, because the labels and buttons it binds are created there.
        /// Each Localize and AttachObserver result is disposable and is held until the view is
        /// disposed.
        /// </summary>
        private void LocalizeView()
        {
            // Localize the label 'Enable' into current labels.
            _disposables.Add(_pinEnableLabel.Localize("DigitalPorts.EnableDigitalPin"));
            _disposables.Add(_pinLabelLabel.Localize("DigitalPorts.DigitalPinLabel"));
            _disposables.Add(_enableAll.Localize("DigitalPorts.EnableAll"));
            // Binds Enable all to the view model's EnableAll command; Disable all is bound to
            // DisableAll the same way below.
            _disposables.Add(_enableAll.AttachObserver(_vm.EnableAll));
            _disposables.Add(_disableAll.Localize("DigitalPorts.DisableAll"));
            _disposables.Add(_disableAll.AttachObserver(_vm.DisableAll));
        }

        private void ApplyStyle()
        {
            // Apply CSS to theme.
            var css = new ThemedCssProvider();
            _disposables.Add(css);

            css.ThemeWidget(_pinEnableLabel);
            css.ThemeWidget(_pinLabelLabel);
        }

        /// <summary>
        /// Disposes objects given, or all managed objects if type-param <see cref="bool"/> is true.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                 // Releases the item views, buttons, CSS provider, localisations and command
                 // bindings before the base Grid is disposed.
                 _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
