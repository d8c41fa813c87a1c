/*
 * Up/down control whose two buttons carry plus and minus images and run the given commands, with
 * repeat behaviour from RepeatInputHelper bindings. A shared state handler maps each button's GTK
 * state to the themed state of its image. Everything the constructor attaches is released on
 * dispose.
 */
using System.Reactive.Disposables;
using System.Windows.Input;
using Velbebex.Services.Themes;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers;
using Gdk;
using Gtk;

namespace GarraRio.GTK.Controls
{
    public class PlusMinusGroup : UpDownGroup
    {
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public PlusMinusGroup(
            Widget childWidget,
            ICommand downCommand,
            ICommand upCommand,
            int plusMinusButtonWidth = 20,
            int plusMinusImageSize = 11,
            bool largeRadius = false,
            bool showBorder = true)
            : base(
                childWidget,
                true,
                true,
                plusMinusButtonWidth,
                largeRadius,
                showBorder,
                upCommand,
                downCommand)
        {
            // The image is plusMinusImageSize pixels square, 11 by default.
            var upImage = new PlusMinusImage(
                        "IconsImages.General_UpButtonPlus_alpha_40x40",
                        plusMinusImageSize,
                        plusMinusImageSize);

            UpButton.Add(upImage);

            // One handler serves both buttons; it reaches the image through the button's child.
            UpButton.StateChanged += UpButtonOnStateChanged;
            disposables.Add(upImage);

            var downImage = new PlusMinusImage(
                "IconsImages.General_DownButtonMinus_alpha_40x40",
                plusMinusImageSize,
                plusMinusImageSize);

            DownButton.Add(downImage);

            DownButton.StateChanged += UpButtonOnStateChanged;
            disposables.Add(downImage);

            // Each button gets its own binding to its own command.
            disposables.Add(RepeatInputHelper.CreateBinding(DownButton, downCommand));
            disposables.Add(RepeatInputHelper.CreateBinding(UpButton, upCommand));
            // These detach the state handlers from both buttons on dispose.
            disposables.Add(Disposable.Create(OnUpButtonDispose));
            disposables.Add(Disposable.Create(OnDownButtonDispose));
        }

        private void UpButtonOnStateChanged(object o, StateChangedArgs args)
        {
            var button = o as Button;

            if (button == null)
            {
                return;
            }

            var childWidget = button.Child as PlusMinusImage;

            if (childWidget == null)
            {
                return;
            }

            // Normal, hover, pressed and insensitive states map to icon states; any other GTK
            // state leaves the icon unchanged.
            switch (button.State)
            {
                case StateType.Normal:
                    childWidget.CurrentState = ThemedIconState.Normal;
                    break;

                case StateType.Prelight:
                    childWidget.CurrentState = ThemedIconState.MouseOver;
                    break;

                case StateType.Active:
                    childWidget.CurrentState = ThemedIconState.DarkenedActive;
                    break;

                case StateType.Insensitive:
                    childWidget.CurrentState = ThemedIconState.Disabled;
                    break;
            }
        }

        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            // A release of button 1, the primary button, is reported as handled without calling
            // the base handler; the base runs only for other buttons.
            return evnt.Button == 1 || base.OnButtonReleaseEvent(evnt);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnUpButtonDispose()
        {
            UpButton.StateChanged -= UpButtonOnStateChanged;
        }

        private void OnDownButtonDispose()
        {
            DownButton.StateChanged -= UpButtonOnStateChanged;
        }
    }
}
