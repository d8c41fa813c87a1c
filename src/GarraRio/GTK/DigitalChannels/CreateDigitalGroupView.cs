/*
 * Builds a two-row grid with a header and a create-group button underneath. The header holds a
 * localized title and a context help button. The constructor first builds the widgets, then
 * attaches the localized texts and the link from the button to the view model's create-group
 * command, and only then invalidates the view model. The help button, the create button and every
 * subscription go into one CompositeDisposable, which is released on Dispose.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.DigitalChannels;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;

namespace GarraRio.GTK.DigitalChannels
{
    public class CreateDigitalGroupView : Grid
    {
        private readonly CreateDigitalGroupViewModel _vm;

        private Label        _titleText;
        private FixedButton  _createDigitalGroupButton;
        private ContextHelpButton _contextHelpButton;

        /// <summary>
        /// Holds every disposable this view creates, including the localization and command
        /// subscriptions; it is emptied only through Dispose.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public CreateDigitalGroupView(CreateDigitalGroupViewModel vm)
        {
            _vm = vm;
            CreateGui();
            AddBindings();
            // Runs after AddBindings, so the title, the button text and the command link already
            // exist when the view model is invalidated.
            _vm.Invalidate();
        }

        private void CreateGui()
        {
            _titleText = new Label
                        {
                            HeightRequest = 15,
                            Halign = Align.Start,
                            Valign = Align.Start,
                            Hexpand = false,
                            Vexpand = false,
                            Text = string.Empty
                        };
            _contextHelpButton = new ContextHelpButton("DigitalPorts.CreateGroupInfoText", "IconsImages.General_InfoButton_alpha_40x40", "");
            _disposables.Add(_contextHelpButton);
            
            HBox header = new HBox(false, 0)
            {
                Halign = Align.Fill,
                Valign = Align.Fill,
                MarginBottom = 5
            };
            
            header.PackStart(_titleText, false, false, 0);
            header.PackStart(_contextHelpButton, false, false, 8);
            
            _createDigitalGroupButton = new FixedButton(false, true)
                                        {
                                            HeightRequest = 22,
                                            Valign        = Align.Center,
                                            Halign        = Align.Fill
                                        };
            _disposables.Add(_createDigitalGroupButton);

            Attach(header,                   0, 0, 1, 1);
            Attach(_createDigitalGroupButton, 0, 1, 1, 1);

            // The provider lives only for this theming call and is disposed when the block ends;
            // only the title label is themed.
            using(var cssProvider = new ThemedCssProvider())
            {
                cssProvider.ThemeWidget(_titleText);
            }

            ShowAll();
        }

        private void AddBindings()
        {
            _disposables.Add(_titleText.Localize("DigitalPorts.DigitalGroups"));
            _disposables.Add(_createDigitalGroupButton.Localize("DigitalPorts.CreateGroup"));
            // Links the button to CreateGroupCommand; the returned subscription is released with
            // the others on Dispose.
            _disposables.Add(_createDigitalGroupButton.AttachObserver(_vm.CreateGroupCommand));
        }

        protected override void Dispose(bool disposing)
        {
            // Subscriptions are released only on the managed path; the base class is disposed in
            // both cases.
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
