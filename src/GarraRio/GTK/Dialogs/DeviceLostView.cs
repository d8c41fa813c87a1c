/*
 * Shows a lightbox for a disconnected device that follows its recovery, with a status line and
 * icon, the device variant, serial and picture, and a cancel button. The status text is bound to
 * the view model's RecoveryStage through a converter from stage to resource key. OnRecoveryStage
 * swaps the status icon and decides when to dismiss. Each dismissal path, whether from the button,
 * a Cancelled stage or a delayed close after a successful reopen, goes through RaiseLightBox,
 * which lets the view model's Cancel command run at most once.
 */
using System.Reactive.Disposables;
using System.Reactive.Concurrency;
using System;
using System.Linq.Expressions;
using Velbebex.ViewModels.Dialogs;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Velbebex.MVVM.GTK;
using GarraRio.GTK.DialogService;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Gtk;
using Gdk;
using System.IO;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using System.Reactive.Linq;
using System.Reactive;
using Velbebex.MVVM;
using GarraRio.GTK.Controls;

namespace GarraRio.GTK.Dialogs
{
    /// <summary>
    /// Provides a graphical representation to notify the user about a disconnected device.
    /// </summary>
    public class DeviceLostView : LightBoxView
    {
        // Primary services:
        private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
        private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();

        // View models:
        private readonly DeviceLostViewModel vm;
        
        // UI:
        private bool _raiseLockout;
        private Label lbl_status;
        private FixedButton btn_cancel;
        private Image img_status;

        // Binding
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        // Visual styling to be applied to this view:
        private const string style = @"
@define-color lbv_container_fg {{DialogForegroundColor}};
@define-color lbv_container_bg {{DialogBackgroundColor}};

.abv_lightbox_content {
  border-bottom-left-radius: {{$largeCornerRadius}};
  border-bottom-right-radius: {{$largeCornerRadius}};
  color: @lbv_container_fg;
  background-color: @lbv_container_bg;
}
";

        /// <summary>
        /// Constructs a new instance of <see cref="DeviceLostView"/>.
        /// </summary>
        /// <param name="vm">Requires a view model of type <see cref="DeviceLostViewModel"/>.</param>
        public DeviceLostView(ILightboxViewModel vm) : base(vm)
        {
            // Any other view model type leaves the view empty, because the constructor returns
            // before building or binding anything.
            this.vm = vm as DeviceLostViewModel;
            if (this.vm == null)
            {
                return;
            }

            BuildUI();
            BindUI();
            // Invalidate runs after BindUI so any change notifications it raises reach the status
            // binding and OnRecoveryStage.
            this.vm.Invalidate();
        }

        /// <summary>
        /// Constructs the user interface to be displayed on this connection dialog.
        /// </summary>
        private void BuildUI()
        {
            // Theming style:
            ThemedCssProvider themedCssProvider = new ThemedCssProvider();
            this.disposables.Add(themedCssProvider);
            // Title
            this.disposables.Add(Title.Localize("DeviceOpening.DeviceDisconnected"));
            // Four homogeneous columns: status in column 0, variant and serial across columns 1
            // and 2, the device picture in column 3, and the cancel button in row 1 under the
            // text.
            Grid tableGrid = new Grid() { ColumnHomogeneous = true, ColumnSpacing = 5, RowSpacing = 5, Margin = 4 };
            VBox statusBox = new VBox();
            this.lbl_status = new Label();
            statusBox.PackStart(this.lbl_status, false, false, 0);
            img_status = new Image("")
            {
                Halign = Align.Center
            };
            statusBox.PackEnd(img_status, false, false, 0);
            tableGrid.Attach(statusBox, 0, 0, 1, 1);
            HBox box4 = new HBox() { Halign = Align.Center };
            // Each space in the variant becomes a line break, so a two-word variant is stacked on
            // two centred lines.
            Label txtModal = new Label(this.vm.Variant.Replace(" ", "\n")) 
            { 
                LineWrap = true, 
                Justify = Justification.Center 
            };
            box4.PackStart(txtModal, false, false, 5);
            Label txtSerial = new Label(this.vm.Serial);
            box4.PackStart(txtSerial, false, false, 5);
            tableGrid.Attach(box4, 1, 0, 2, 1);
            Image img_device = new Image("")
            {
                Accessible =
                {
                    Name = "DeviceImage"
                },
                Halign = Align.Center
            };
            this.disposables.Add(img_device.Localize(vm.ImageId, 50, 50));
            tableGrid.Attach(img_device, 3, 0, 1 , 1);
            this.btn_cancel = new FixedButton(true, true)
            {
                Halign = Align.Center,
                WidthRequest = 48,
                HeightRequest = 22
            };
            this.disposables.Add(this.btn_cancel);
            this.disposables.Add(this.btn_cancel.Localize("DeviceOpening.CancelRecovery"));
            tableGrid.Attach(this.btn_cancel, 1, 1, 2, 1);
            this.Content.Add(tableGrid);
            // The style constant is applied to the content area with the abv_lightbox_content
            // class, rounding its lower corners and setting the dialog colors.
            ThemeCssProvider provider = new ThemeCssProvider(style, null);
            disposables.Add(provider);
            provider.ThemeWidget(this.Content, "abv_lightbox_content", false);
            ShowAll();
            SetSizeRequest(300, 90);
        }

        /// <summary>
        /// Connects and binds events from the relevant view model.
        /// </summary>
        private void BindUI()
        {
            // The converter receives the current RecoveryStage and returns a resource key; for
            // example, ReconnectSuccessful maps to the reconnecting text, and Cancelled, which has
            // no case of its own, falls to the default failed text.
            IDisposable status_disposable = lbl_status.Localize(() => lbl_status.Text, vm, new Expression<Func<object>>[] { () => vm.RecoveryStage }, args =>
            {
                // A missing argument, an extra argument or a non-stage argument yields "{}"
                // instead of a resource key.
                if (args == null || args.Length != 1)
                {
                    return "{}";
                }
                DeviceRecoveryStage? stage = args[0] as DeviceRecoveryStage?;
                if (!stage.HasValue)
                {
                    return "{}";
                }
                switch(stage.Value)
                {
                    case DeviceRecoveryStage.RecoveryFailed:
                        return "DeviceOpening.RecoveryFailed";
                    case DeviceRecoveryStage.RecoveryStarted:
                    case DeviceRecoveryStage.ConflictEncountered:
                    case DeviceRecoveryStage.DeviceLost:
                        return "DeviceOpening.RecoveryLost";
                    case DeviceRecoveryStage.WaitingForReconnect:
                    case DeviceRecoveryStage.ReconnectSuccessful:
                        return "DeviceOpening.RecoveryReconnecting";
                    case DeviceRecoveryStage.OpenSucessful:
                        return "DeviceOpening.RecoveryOpened";
                    default:                        
                        return "DeviceOpening.RecoveryFailed";
                }
            });
            this.disposables.Add(status_disposable);
            this.disposables.Add(this.vm.AttachMethodUp(() => vm.RecoveryStage, this.OnRecoveryStage));
            this.btn_cancel.Clicked += BtnCancel_Clicked;
        }

        private void RaiseLightBox(int time = 0)
        {
            // _raiseLockout is set before the cancel is issued and never reset, so a second click
            // or stage change after the first dismissal does nothing.
            if (this._raiseLockout)
            {
                return;
            }
            this._raiseLockout = true;
            // A zero delay hands Cancel to the synchronizer's main thread; any other delay
            // schedules it on the main scheduler, and keeping that schedule in disposables lets
            // disposal of the view drop a cancel that has not yet fired.
            if (time == 0)
            {
                synchronizer.InvokeOnMainThread(Cancel);                
            }
            else
            {
                disposables.Add(synchronizer.MainScheduler.Schedule(false, TimeSpan.FromMilliseconds(time), (a, b) => { Cancel(); return null; }));
            }
        }

        private void Cancel()
        {
            this.vm.Cancel.Execute(null);
        }

        /// <summary>
        /// Changes the actions to be executed depending on what recovery stage the device is in.
        /// </summary>
        /// <param name="recoveryStage"></param>
        private void OnRecoveryStage(DeviceRecoveryStage recoveryStage)
        {
            // Cancelled dismisses at once, OpenSucessful shows the current-device icon at 40 by 40
            // and dismisses after 500 ms, and every other stage shows the spinner animation.
            if(recoveryStage == DeviceRecoveryStage.Cancelled)
            {
                this.RaiseLightBox();
            }
            else if(recoveryStage == DeviceRecoveryStage.OpenSucessful)
            {
                this.img_status.Pixbuf = new Pixbuf(localizer.GetObject("IconsImages.ConnectDevice_CurrentDevice_alpha_120x120") as byte[], 40, 40);
                // If the cancel button is clicked within those 500 ms, the lockout is already set,
                // so Cancel still runs only once, from the timer.
                this.RaiseLightBox(500);
            }
            else
            {
                // If the spinner resource is missing or is not a byte array, the previous status
                // image stays.
                byte[] raw_image = localizer.GetObject("CommonTerms.Spinner") as byte[];
                if (raw_image != null)
                {
                    using (MemoryStream stream = new MemoryStream(raw_image))
                    {
                        this.img_status.Animation = new PixbufAnimation(stream);
                    }
                }
            }
        }

        /// <summary>
        /// Cancel this recovery task
        /// </summary>
        private void BtnCancel_Clicked(object sender, EventArgs e)
        {
            // The button goes through the same lockout as stage-driven dismissal rather than
            // executing Cancel directly.
            this.RaiseLightBox();
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Disposal also releases any pending delayed cancel and the localization and status
            // bindings.
            if (disposing)
            {
                this.disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
