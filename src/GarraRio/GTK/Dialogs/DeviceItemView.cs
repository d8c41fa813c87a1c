/*
 * Shows one device as a focusable, clickable row of status, model text, serial and device image,
 * driven by a DeviceItemViewModel. The constructor builds the widgets first and fills the model
 * and serial text once. It then subscribes DisplayProperImageState to the device state and
 * ItemView_EnabledChanged to the enabled flag, so later view model changes restyle the row.
 * Enabled changes set widget sensitivity, which switches the CSS to its disabled rules, and are
 * passed on through EnabledChanged. Pressing Return while focused, or double-clicking, runs the
 * view model's OpenDevice command; a single click only takes focus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gdk;
using Gtk;
using Velbebex.MVVM;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.ViewModels.Dialogs;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System.Reactive.Disposables;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Base;

namespace GarraRio.GTK.Dialogs
{
    /// <summary>
    /// Provides a graphical representation of a device item that is to be displayed.
    /// </summary>
    public class DeviceItemView : EventBox
    {
        // Services:
        private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();
        // Event:
        /// <summary>
        /// Event handler to delegate notifications to listening objects about the enabled state of this item having changed.
        /// </summary>
        public event Action<bool> EnabledChanged;
        // UI components:
        private Label txtStatus;
        private Label txtModel;
        private Label txtSerial;
        private Image imgStatus;
        private Image imgDevice;
        private Image imgBeta;

        // View models:
        private  readonly DeviceItemViewModel vm;

        // Disposal:
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// Constructs a new instance of <see cref="DeviceItemView"/> from a bound view model.
        /// </summary>
        /// <param name="vm"></param>
        public DeviceItemView(DeviceItemViewModel vm)
        {
            this.vm = vm;

            // BuildUI must run before anything below, since the label and image fields it creates
            // are written to straight after.
            BuildUI();

            // The variant text is used only when both variant and serial are known and the device
            // was not rejected; otherwise the model number is shown with an empty serial and a
            // generic image.
            if (this.vm.Variant is not null && this.vm.SerialNumber is not null &&
                this.vm.DeviceState != DeviceInstanceState.SeenAndRejected)
            {
                // Reformats the variant for display, for example "PS_2204A" becomes "GarraRio
                // -2204A" by the replacements in this order.
                this.txtModel.Text = this.vm.Variant?
                    .Replace("_", "-")
                    .Replace("PS", "GarraRio ")
                    .Replace("Log", "Log ")
                    .Replace("MSO", " MSO");// reformats the variant name for display
                this.txtSerial.Text = this.vm.SerialNumber;
                // The device image is bound to a localized resource at 40 by 40, and the returned
                // subscription goes into disposables so it ends with the view.
                this.disposables.Add(this.imgDevice.Localize(this.vm.ImageResourceId, 40, 40));
            }
            else
            {
                // Only "PS" is replaced here, so a model number such as "PS2204A" shows as
                // "GarraRio 2204A" with no underscore or suffix handling.
                this.txtModel.Text = this.vm.ModelNumber.Replace("PS", "GarraRio ");
                this.txtSerial.Text = "";
                this.disposables.Add(this.imgDevice.Localize("DeviceImages.None", 40, 40));
            }

            // Proper image shown in a proper place
            disposables.Add(vm.AttachMethodUp(() => vm.DeviceState, this.DisplayProperImageState));

            // Traditional state
            disposables.Add(vm.AttachMethodUp(() => vm.Enabled, this.ItemView_EnabledChanged));
            // Invalidate is called after both attachments exist, so any change notifications it
            // raises reach DisplayProperImageState and ItemView_EnabledChanged.
            vm.Invalidate();

            // OnKeyPressEvent reacts only while this item has focus, which depends on CanFocus
            // being set in BuildUI.
            KeyPressEvent += OnKeyPressEvent;
            ButtonPressEvent += On_button_press;
        }

        /// <summary>
        /// Event to serve as a proxy for opening the selected device.
        /// </summary>
        public void OpenDevice()
        {
            // Runs the view model's command with a null parameter; Return and double-click both
            // open the device through this method.
            vm.OpenDevice.Execute(null);
        }

        /// <summary>
        /// Handles a status event.
        /// </summary>
        /// <param name="enabled">The status of the UI</param>
         private void OnVmStateChange(bool enabled)
         {
             // Enabled:
             this.EnabledChanged?.Invoke(enabled);
         }

        /// <summary>
        /// Derives the image and text to be displayed based on the device status and assigns accordingly on
        /// the assets that will be displayed.
        /// </summary>
        /// <param name="state">The state to determine what to display</param>
        private void DisplayProperImageState(DeviceInstanceState state)
        {
            // Both keys start empty, and a state not listed in the switch leaves them empty, which
            // hides the status image and keeps the previous status text.
            string iconResource = string.Empty;
            string statusResource = string.Empty;
            bool show_spinner = false;
            // For example, OpeningInProgress sets the spinner key, the opening label and
            // show_spinner, so the status image becomes an animation and is shown.
            switch (state)
            {
                case DeviceInstanceState.None:
                case DeviceInstanceState.SelectedReady:
                    iconResource = "IconsImages.ConnectDevice_CurrentDevice_alpha_120x120";
                    statusResource = "CommonTerms.DeviceInfoAvailableLabel";
                    break;
                case DeviceInstanceState.OpeningFailedWithError:
                    iconResource = "IconsImages.ConnectDevice_UnsupportedDevice_alpha_120x120";
                    statusResource = "CommonTerms.DeviceInfoFailedLabel";
                    break;
                case DeviceInstanceState.OpeningRetry:
                case DeviceInstanceState.LoadState:
                    // Show spinner
                    show_spinner = true;
                    statusResource = "CommonTerms.DeviceInfoLoadingLabel";
                    iconResource = "CommonTerms.Spinner";
                    break;
                case DeviceInstanceState.OpeningInProgress:
                    // Show spinner
                    show_spinner = true;
                    statusResource = "CommonTerms.DeviceInfoOpeningLabel";
                    iconResource = "CommonTerms.Spinner";
                    break;
                case DeviceInstanceState.SelectedWithFailure:
                    statusResource = "CommonTerms.DeviceInfoPowerFailureLabel";
                    iconResource = "CommonTerms.PowerSupplyImage";
                    break;
                case DeviceInstanceState.Open:
                case DeviceInstanceState.OpeningIgnored:
                    statusResource = "CommonTerms.DeviceInfoActiveLabel";
                    iconResource = "IconsImages.ConnectDevice_CurrentDevice_alpha_120x120";
                    break;
                case DeviceInstanceState.Unsupported:
                case DeviceInstanceState.SeenAndRejected:
                case DeviceInstanceState.SelectedBootedWithKernel:
                    iconResource = "IconsImages.ConnectDevice_UnsupportedDevice_alpha_120x120";
                    statusResource = "CommonTerms.DeviceInfoUnsupportedLabel";
                    break;
                
                case DeviceInstanceState.Adding:
                    iconResource = "IconsImages.ConnectDevice_UnsupportedDevice_alpha_120x120";
                    statusResource = "CommonTerms.DeviceInfoNotAvailableLabel";
                    break;
            }

            if (iconResource != "")
            {
                // The spinner resource is decoded as an animation from a memory stream; a missing
                // or non-byte-array resource leaves the previous image in place.
                if(show_spinner)
                {
                    byte[] raw = localizer.GetObject(iconResource) as byte[];
                    if(raw != null)
                    {
                        using (MemoryStream stream = new MemoryStream(raw))
                        {
                            imgStatus.Animation = new PixbufAnimation(stream);
                        }
                    }
                }
                else
                {
                    // Static icons are built directly from the resource bytes at 30 by 30.
                    imgStatus.Pixbuf = new Pixbuf(localizer.GetObject(iconResource) as byte[], 30, 30);
                }
                // None and SelectedReady still load the current-device icon but keep it hidden, so
                // a ready device shows only its status text.
                if (state == DeviceInstanceState.None || 
                    state == DeviceInstanceState.SelectedReady)
                {
                    this.imgStatus.Hide();
                }
                else
                {
                    this.imgStatus.Show();
                }
            }
            else
            {
                this.imgStatus.Hide();
            }
            if (statusResource != "")
            {
                txtStatus.Text = localizer.GetString(statusResource);
            }
        }

        /// <summary>
        /// Creates a device item with given components and the associated hierarchy.
        /// </summary>
        private void BuildUI()
        {
            // Focusability is needed both for GrabFocus on a single click and for the HasFocus
            // check that gates the Return key.
            this.CanFocus = true;
            VariableSubstitutionEngine engine = new VariableSubstitutionEngine();
            // Defines the {{$disabled}} placeholder used in the CSS below with two mappings,
            // "insensitive" tied to GtkVersion 3.18 and "disabled" with no version, so the
            // disabled pseudo-class name comes from the engine rather than being written into the
            // CSS.
            engine.Define(
                "disabled",
                new List<VariableMapping>
                {
                    new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                    new VariableMapping(null, "disabled")
                });

            // Placeholders in double braces are filled in by the theme provider; each rule also
            // matches descendants, so the selected and disabled colors override the base colors of
            // the item and every child.
            var css = @"
.device_item,
.device_item * {
  font-size: {{$mediumFont}};
  background-color: {{MainWindowBackgroundColor}};
  color: {{ButtonNormalForegroundColor}};
}

.device_item:selected,
.device_item:selected * {
  background-color: {{ButtonSelectedBackgroundColor}};
  color: {{ButtonSelectedForegroundColor}};
}

.device_item:{{$disabled}},
.device_item:{{$disabled}} * {
  background-color: {{ButtonDisabledBackgroundColor}};
  color: {{ButtonDisabledForegroundColor}};
}
";

            // The provider gives this widget the device_item class and is kept in disposables so
            // it is released with the view.
            var themedCssProvider = new ThemeCssProvider(css, engine);
            themedCssProvider.ThemeWidget(this, new[] { "device_item" }, false);
            this.disposables.Add(themedCssProvider);

            HButtonBox buttonBox = new HButtonBox();
            Add(buttonBox);
            VBox txtBox = new VBox();
            this.txtStatus = new Label("")
            {
                Accessible = {
                    Name = "StatusLabel"
                }
            };
            // NoShowAll keeps the status image out of any ShowAll on a parent, so its visibility
            // is set only by DisplayProperImageState.
            this.imgStatus = new Image("")
            {
                Accessible = {
                    Name = "StatusIcon"
                },
                NoShowAll = true
            };
            txtBox.PackStart(this.txtStatus, false, false, 0);
            txtBox.PackStart(this.imgStatus, false, false, 0);
            buttonBox.PackStart(txtBox, false, false, 0);
            this.txtModel = new Label("")
            {
                Accessible =
                {
                    Name = "ModelNumberLabel"
                },
                LineWrap = true,
                Justify = Justification.Center
            };
            buttonBox.PackStart(this.txtModel, false, false, 0);
            this.txtSerial = new Label("")
            {
                Accessible =
                {
                    Name = "SerialNumberLabel"
                }
            };
            buttonBox.PackStart(this.txtSerial, false, false, 0);
            Grid img_box = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Margin = 0
            };
            this.imgDevice = new Image("")
            {
                Accessible =
                {
                    Name = "DeviceImage"
                }
            };
            // The beta badge and the device image are both attached to grid cell 0,0, so they
            // share one spot; NoShowAll keeps the badge's visibility fixed at what
            // IsBetaSupportedDevice was when the view was built.
            this.imgBeta = new Image()
            {
                Visible = this.vm.IsBetaSupportedDevice,
                NoShowAll = true,
                Pixbuf = new Pixbuf(localizer.GetObject("IconsImages.BetaIcon_216x136") as byte[], 64, 40)
            };
            img_box.Attach(this.imgBeta, 0, 0, 1, 1);
            img_box.Attach(this.imgDevice, 0, 0, 1, 1);
            buttonBox.PackStart(img_box, false, false, 0);
            buttonBox.BorderWidth = 5;
            Visible = true;
        }

        /// <summary>
        /// Proxy property. Tied to the underlying VM <see cref="DeviceItemViewModel"/>.
        /// </summary>
        public string Model => this.vm.ModelNumber;

        /// <summary>
        /// Proxy property for the variant of <see cref="Model"/>.
        /// </summary>
        public string Variant => this.vm.Variant;

        /// <summary>
        /// Proxy property for the serial of <see cref="Model"/>.
        /// </summary>
        public string Serial => this.vm.SerialNumber;

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Disposing the subscriptions and the theme provider stops the view model from calling
            // back into this widget after teardown.
            if (disposing)
            {
                this.disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        private void ItemView_EnabledChanged(bool enabled)
        {
            // Setting Sensitive to false greys the row through the disabled CSS rules and stops it
            // taking input; the value is then forwarded to EnabledChanged listeners.
            Sensitive = enabled;
            OnVmStateChange(enabled);
        }

        private void OnKeyPressEvent(object o, KeyPressEventArgs args)
        {
            // Only Return while this item has focus opens the device; other keys are ignored here.
            if (args.Event.Key == Gdk.Key.Return && HasFocus)
            {
                this.OpenDevice();
            }
        }

        private void On_button_press(object o, ButtonPressEventArgs args)
        {
            // A double-click delivers ButtonPress events before the TwoButtonPress, so the first
            // click focuses the item and the double-click then opens it; other event types are
            // ignored.
            switch (args.Event.Type)
            {
                case EventType.TwoButtonPress:
                    this.OpenDevice();
                    break;
                case EventType.ButtonPress:
                    this.GrabFocus();
                    break;
            }
        }
    }
}
