using Gtk;

using GarraRio.GTK.Helpers;
using Velbebex.ViewModels.Dialogs;
using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using Velbebex.MVVM;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using System;
using System.IO;
using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Reactive.Enums;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Resources;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Base;
using Keys = Gdk.Key;
using System.Runtime.InteropServices;
using GLib;

namespace GarraRio.GTK.Dialogs
{
    /// <summary>
    /// Dialog to check if a user wants to continue with an action
    /// </summary>
    public class ContinueView : DialogView
    {
        private readonly ContinueViewModel vm;
        private readonly CompositeDisposable disposables = new();
        private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
        private Label lblBody;
        private FixedButton btnContinue;
        private FixedButton btnCancel;
        private CheckButton chkTickbox;
        /// <summary>
        /// The first response of any kind runs the view model's Close command exactly once; later
        /// responses skip it so a button press followed by the window closing does not close twice.
        /// </summary>
        private bool responded = false; // due to we want one specific cancel behavior we have to lock this by a bool value

        public ContinueView(ContinueViewModel vm, Window parent)
        {
            this.vm = vm;
            TransientFor = parent;
            this.BuildUI();
            this.BindUI();
        }

        /// <summary>
        /// Constructs the graphical elements.
        /// </summary>
        private void BuildUI()
        {
            // Dialog:
            WidthRequest = 400;
            HeightRequest = 110;
            Resizable = false;
            // Button:
            this.btnContinue = new FixedButton(true, true)
            {
                WidthRequest = 80,
                HeightRequest = 40,
                MarginEnd = 5
            };
            this.disposables.Add(this.btnContinue);
            this.btnCancel = new FixedButton(true, true)
            {
                WidthRequest = 80,
                HeightRequest = 40,
                MarginStart = 5
            };
            this.disposables.Add(this.btnCancel);
            // Content:
            this.lblBody = new Gtk.Label()
            {
                Halign = Align.Center,
                Valign = Align.Center,
                MarginBottom = 10,
                Justify = Justification.Left,
                LineWrapMode = Pango.WrapMode.Word,
                MarginStart = 5,
                MarginEnd = 5,
                Selectable = true
            };
            var box2 = new Box(Orientation.Horizontal, 0)
            {
                Homogeneous = true,
                Halign = Align.Center,
                Valign = Align.End
            };
            box2.PackStart(this.btnContinue, false, false, 0);
            box2.PackStart(this.btnCancel, false, false, 0);
            this.chkTickbox = new CheckButton();
            var box = new Box(Orientation.Vertical, 0)
            {
                Homogeneous = false,
                Halign = Align.Center,
                Valign = Align.End,
                MarginBottom = 10
            };
            box.PackStart(this.lblBody, false, false, 5);
            box.PackStart(box2, false, false, 5);
            // The tick box is created and bound either way, but it is only packed into the dialog
            // when the view model asks for it.
            if (this.vm.DisplayTickbox)
            {
                box.PackEnd(this.chkTickbox, false, false, 5);
            }
            this.ContentArea.PackEnd(box, false, false, 0);
            // The provider is only needed while styling is applied, so it is disposed straight
            // after theming.
            using (ThemedCssProvider themedCSSProvider = new ThemedCssProvider())
            {
                themedCSSProvider.ThemeWidget(this);
            }
            ShowAll();
        }

        /// <summary>
        /// Binds the User interface with the view models.
        /// </summary>
        private void BindUI()
        {
            // Title:
            this.disposables.Add(this.Localize(() => this.Title, this.vm.Title));
            // Body message:
            this.disposables.Add(this.lblBody.Localize(this.vm.Body));
            // Button localizations:
            this.disposables.Add(this.btnContinue.Localize("CommonTerms.Continue"));
            this.disposables.Add(this.btnCancel.Localize("CommonTerms.Cancel"));
            // Tickbox localization:
            this.disposables.Add(this.chkTickbox.Localize("CommonTerms.DisplayAgainMessage"));
            // Listen to what is happening in the model
            this.disposables.Add(this.vm.AttachMethodUp(() => this.vm.HasFinished, this.OnViewLifetimeShouldEnd));
            // Button events:
            this.disposables.Add(this.btnContinue.AttachObserver(vm.Continue));
            this.disposables.Add(this.btnCancel.AttachObserver(vm.Close));
            // Tickbox event:
            this.chkTickbox.Clicked += ChkTickbox_Clicked;
            // When this view is disposing, we want to cleanup our event handlers
            this.disposables.Add(System.Reactive.Disposables.Disposable.Create(this.UnbindUI));
            // When the view model is disposed, the view disposes itself on the main scheduler,
            // since GTK widgets must be touched from the main thread.
            this.disposables.Add(this.vm.WhenDisposing
                .ObserveOn(this.synchronizer.MainScheduler)
                .Subscribe(_ => this.Dispose()));
        }

        private void ChkTickbox_Clicked(object sender, EventArgs e)
        {
            // The tick box state is copied on every click, so the view model always holds the
            // latest answer.
            this.vm.DisplayTickboxAnswer = this.chkTickbox.Active;
        }

        /// <summary>
        /// Hide this view when the view model has finished with this lifecycle.
        /// </summary>
        private void OnViewLifetimeShouldEnd(bool finished)
        {
            // Only a true value hides the dialog; a false value leaves it as it is.
            if (finished)
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Overriding the response from the window.
        /// We always send a close, even when we pressed a button to close by another way
        /// (knowing that by default cancel is executed when the window is closed)
        /// </summary>
        /// <param name="responseId"></param>
        protected override void OnResponse(ResponseType responseId)
        {
            // Every response, including Continue, Cancel and the window close button, routes
            // through Close only on the first call; the base handler still runs each time.
            if (!this.responded)
            {
                this.responded = true;
                this.vm.Close.Execute(null);
            }
            base.OnResponse(responseId);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases bindings, buttons and the handler cleanup registered in BindUI.
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Detaches from the window.
        /// </summary>
        private void UnbindUI()
        {
            // Clearing events:
            this.chkTickbox.Clicked -= ChkTickbox_Clicked;
        }

        /// <summary>
        /// Triggers disposal of the window.
        /// </summary>
        private void Dispose(IDisposable _)
        {
            // Adapter so the disposal notification, whose value is ignored, can be passed to
            // Subscribe.
            this.Dispose(true);
        }
    }
}
