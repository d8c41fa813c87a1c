/*
 * Wraps a single bordered, rounded image button in an EventBox and forwards its clicks to the view
 * model's RemoveCallback through AttachObserver. The button and that attachment both live in one
 * CompositeDisposable, which is released when the view is disposed.
 */
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Actions.ActionCallbacks;
using Velbebex.Services.Themes;
using GarraRio.GTK.Controls.Themed;

namespace GarraRio.GTK.Actions.Callbacks
{
    public class ActionRemoveCallbackView : EventBox
    {
        private ThemedImageButton removebutton;

        private readonly ActionRemoveCallbackViewModel viewModel;

        readonly CompositeDisposable subscriptions = new CompositeDisposable();

        public ActionRemoveCallbackView(ActionRemoveCallbackViewModel vm)
        {
            viewModel = vm;
            SetupComponents();
            BindToViewModel();
        }

        private void SetupComponents()
        {
            HeightRequest = 22;
            Valign = Align.Center;
            Halign = Align.Fill;
            Hexpand = true;

            // The delete icon comes from a fixed resource name at 26 by 16, the same size the
            // callback item icons use.
            removebutton = new ThemedImageButton("IconsImages.Actions_Callback_Delete_104x64", false, 26, 16, Align.Center, Align.Center, null)
            {
                Bordered = true,
                Rounded = true
            };
            subscriptions.Add(removebutton);

            Add(removebutton);
            ShowAll();
        }

        private void BindToViewModel()
        {
            // The returned subscription is kept so that disposing the view detaches the button
            // from RemoveCallback.
            subscriptions.Add(removebutton.AttachObserver(viewModel.RemoveCallback));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscriptions.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
