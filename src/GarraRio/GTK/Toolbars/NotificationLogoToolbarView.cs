/*
 * Shows the logo image next to a small button that carries a notification count. The button starts
 * hidden with NoShowAll set, so a ShowAll on a parent does not reveal it; its visibility follows
 * the view model's IsNotificationButtonVisible, its label follows NumberOfUpdates, and a click
 * runs the OnClick command. The button and every subscription share one composite disposable,
 * which Dispose releases.
 */
namespace GarraRio.GTK.Toolbars {
    using Velbebex.MVVM.GTK;
    using GarraRio.GTK.Common;
    using GarraRio.GTK.Controls.Themed;
    using Gtk;
    using Velbebex.MVVM.Base;
    using Velbebex.ViewModels.Toolbars;
    using System;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;

    public class NotificationLogoToolbarView : Grid {
        private readonly NotificationLogoToolbarViewModel viewModel;
        private readonly CompositeDisposable disposable = new CompositeDisposable();
        private Image logoImage;
        private NotificationButton numberOfNotificationButton;

        public NotificationLogoToolbarView(NotificationLogoToolbarViewModel vm) {
            this.viewModel = vm;
            this.BuildView();
            this.BindToViewModel();

            // Invalidate runs after the bindings so the initial count, visibility and logo reach
            // handlers that are already attached.
            this.viewModel.Invalidate();
        }

        private void BuildView() {
            this.numberOfNotificationButton = new NotificationButton {
                Visible = false,
                NoShowAll = true,
                WidthRequest = 22,
                HeightRequest = 22,
                Halign = Align.Center,
                Valign = Align.End
            };

            this.disposable.Add(this.numberOfNotificationButton);

            // The count button sits in column 0 and the logo in column 1 of the same row.
            this.Attach(this.numberOfNotificationButton, 0, 0, 1, 1);

            this.logoImage = new Image {
                Name = "_image"
            };

            this.Attach(this.logoImage, 1, 0, 1, 1);
        }

        private void BindToViewModel() {
            // The Clicked event is wrapped as an observable, so disposing the subscription also
            // removes the handler.
            this.disposable.Add(Observable.FromEventPattern<EventHandler, EventArgs>(h=> this.numberOfNotificationButton.Clicked += h,h => this.numberOfNotificationButton.Clicked -= h).Subscribe(x => this.NumberOfNotificationButton_Click(x.Sender, x.EventArgs)));
            this.disposable.Add(this.viewModel.AttachMethodUp(() => this.viewModel.NumberOfUpdates, this.UpdateNumberOfUpdatesInView));
            this.disposable.Add(this.viewModel.AttachMethodUp(() => this.viewModel.IsNotificationButtonVisible, this.SetViewVisibility));
            // The logo image is localized with the resource key and a 120 by 52 size; the returned
            // handle is disposed with the view.
            this.disposable.Add(this.logoImage.Localize("CommonTerms.Logo.Image", 120, 52));
        }

        private void NumberOfNotificationButton_Click(object sender, EventArgs e) {
            this.viewModel.OnClick.Execute(null);
        }

        private void UpdateNumberOfUpdatesInView(string numberOfUpdates) {
            // The label is only assigned when the text actually differs.
            if (this.numberOfNotificationButton.Label != numberOfUpdates) {
                this.numberOfNotificationButton.Label = numberOfUpdates;
            }
        }

        private void SetViewVisibility(bool visibility) {
            this.numberOfNotificationButton.Visible = visibility;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                this.disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
