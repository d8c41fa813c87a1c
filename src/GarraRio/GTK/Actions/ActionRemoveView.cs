/*
 * Puts a single full-width button inside an event box and binds it to the view model's Remove
 * command, with a localized delete caption. The button and both bindings belong to one composite
 * disposable that Dispose releases.
 */
using GarraRio.GTK.Controls;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Actions;

namespace GarraRio.GTK.Actions
{
    public class ActionRemoveView : EventBox
    {
        private FixedButton _removeButton;
        private readonly ActionRemoveViewModel _actionRemoveViewModel;
        private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();

        public ActionRemoveView(ActionRemoveViewModel vm)
        {
            _actionRemoveViewModel = vm;

            Create();
            Attach();
        }

        private void Create()
        {
            HeightRequest = 22;

            Valign = Align.Fill;
            Halign = Align.Fill;
            Hexpand = true;

            MarginBottom = 15;

            _removeButton = new FixedButton(true, true)
            {
                HeightRequest = 22, 
                Valign = Align.Center,
                Halign = Align.Fill,
                Hexpand = true
            };

            _disposables.Add(_removeButton);
            Add(_removeButton);
            // ShowAll is called after the button is added so the button is shown together with the
            // box.
            ShowAll();
        }

        private void Attach()
        {
            // The AttachObserver and Localize results are kept, so disposing the view removes both
            // the command binding and the caption binding.
            _disposables.Add(_removeButton.AttachObserver(_actionRemoveViewModel.Remove));
            _disposables.Add(_removeButton.Localize("Actions.DeleteAction"));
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
