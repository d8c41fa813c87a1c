/*
 * Builds the About light box as a three-column grid. It holds a localised banner image, a
 * selectable text block describing the application and the connected device, a licence note, and a
 * bottom row of Licence, optional Check for updates, and Close buttons. Whether the update button
 * exists is decided once in the constructor from the view model, and every later step checks the
 * same flag. Texts come from the shared Localizer and buttons are bound to view model commands.
 * All widgets, providers, localisations and handler removals go into the base class's Disposables.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using System.Text;
using Gdk;
using Gtk;
using Velbebex.Common.Types;
using Velbebex.ViewModels.Dialogs;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Image = Gtk.Image;
using Task = System.Threading.Tasks.Task;

namespace GarraRioViews
{
    internal sealed class AboutBoxView : LightBoxView
    {
        private readonly AboutBoxViewModel _vm;
        /// <summary>
        /// Read from the view model in the constructor. BuildView and Localize both branch on it,
        /// so it must be set before they run.
        /// </summary>
        private readonly bool _updateFeatureAvailable = false;
        private ThemedCssProvider _cssProvider;
        private Label _licenceLabel;
        private LinkButton _licenceButton;
        private Label _closeLabel;
        private Label _checkUpdateLabel;
        private Button _closeButton;
        private Button _updateCheckButton;

        /// <summary>
        /// Rounds the bottom corners of the content grid and sets its side borders and font size.
        /// The radius and size are given as placeholder names.
        /// </summary>
        private const string CssClasses = @"
.abv_lightbox_content {
  border-bottom-left-radius: {{$largeCornerRadius}};
  border-bottom-right-radius: {{$largeCornerRadius}};
  border-left-width: 1px;
  border-right-width: 1px;
  font-size: {{$mediumFont}};
}
";

        /// <summary>
        /// Static, so it is resolved once and shared by all instances.
        /// </summary>
        private static readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>();

        public AboutBoxView(AboutBoxViewModel vm)
            : base(vm)
        {
            _vm = vm;
            _updateFeatureAvailable = _vm.UpdateFeatureAvailable();
            // BuildView must come before Localize, which binds texts onto the labels and buttons
            // created here.
            BuildView();
            Localize();
        }

        private void BuildView()
        {
            _cssProvider = new ThemedCssProvider();
            Disposables.Add(_cssProvider);

            var gridContent = new Grid
            {
                ColumnHomogeneous = true,
                Name = "AboutBoxViewGrid",
                Vexpand = true,
                Valign = Align.Fill,
                Hexpand = true,
                Halign = Align.Fill
            };

            var aboutImage = new Image
            {
                WidthRequest = 440,
                HeightRequest = 220,
                Halign = Align.Fill,
                Xalign = 1f,
                //offset Gtk3.18 xalign/xpad display offset
                Xpad = GtkVersion.GetCurrentGtkVersion() <= new GtkVersion(3, 18) ? 1 : 0
            };
            
            // The image is a localised resource. If it is missing or not a byte array, the image
            // is left without a pixbuf.
            var imageBytes = Localizer.GetObject("CommonTerms.AboutImage") as byte[];

            if (imageBytes != null)
            {
                aboutImage.Pixbuf = new Pixbuf(imageBytes);
            }

            var comment = new Label(FormatAbout())
            {
                MarginTop = 10,
                Justify = Justification.Center,
                Selectable = true,
                Valign = Align.Fill,
                Vexpand = true,
                Halign = Align.Center,
                Hexpand = false,
                Name = "Comments"
            };

            _licenceLabel = new Label
            {
                Margin = 10,
                Halign = Align.Fill,
                Xalign = 0.5f,
                Wrap = true,
                LineWrapMode = Pango.WrapMode.Word,
                LineWrap = true,
                MaxWidthChars = 40
            };

            // The URI argument is a localised string, and Localize later replaces the "License"
            // label text.
            _licenceButton = new LinkButton(Localizer.GetString("CommonTerms.VelbebexHyperlink"), "License")
            {
                WidthRequest = 100,
                HeightRequest = 25,
                Hexpand = true,
                Halign = Align.Fill,
                Vexpand = true,
                Valign = Align.Fill,
                Name = "LicenceButton",
                Margin = 5
            };


            _cssProvider.ThemeWidget(_licenceButton);

            if (_updateFeatureAvailable)
            {
                // Created only when the update feature is available. Otherwise _updateCheckButton
                // stays null, and every later use is guarded by the same flag.
                _updateCheckButton = new FixedButton(Localizer.GetString("CommonTerms.UpdateServiceCheck"),true, true)
                {
                    WidthRequest = 100,
                    HeightRequest = 25,
                    Hexpand = true,
                    Halign = Align.Fill,
                    Vexpand = true,
                    Valign = Align.Fill,
                    Name = "UpdateCheckButton",
                    Margin = 5,
                    Visible = _vm.CheckForUpdatesButtonVisible
                };

                Disposables.Add(_updateCheckButton);
            }

            // Localize later binds this label to the CommonTerms.OK string.
            _closeLabel = new Label("Close");
            _closeButton = new FixedButton(_closeLabel,true, true)
            {
                WidthRequest = 100,
                HeightRequest =25,
                Hexpand = true,
                Halign = Align.Fill,
                Vexpand = true,
                Valign = Align.Fill,
                Name = "CloseButton",
                Margin = 5
            };
            Disposables.Add(_closeButton);

            // Rows 0–2 span all three columns, and row 3 puts one button per column. Column 1
            // stays empty when there is no update button.
            gridContent.Attach(aboutImage, 0, 0, 3, 1);
            gridContent.Attach(comment, 0, 1, 3, 1);
            gridContent.Attach(_licenceLabel, 0, 2, 3, 1);
            gridContent.Attach(_licenceButton, 0, 3, 1, 1);
            if (_updateFeatureAvailable)
            {
                gridContent.Attach(_updateCheckButton, 1, 3, 1, 1);
            }
            gridContent.Attach(_closeButton, 2, 3, 1, 1);

            Content.Add(gridContent);

            // The localised About string is a format pattern whose {0} receives the application
            // name.
            Title.Text = string.Format(Localizer.GetString("CommonTerms.About"),
                Localizer.GetString("CommonTerms.ApplicationName"));

            var themeCssProvider = new ThemeCssProvider(CssClasses);
            themeCssProvider.ThemeWidget(gridContent, "abv_lightbox_content", false);
            Disposables.Add(themeCssProvider);

        }

        /// <summary>
        /// Each Localize call returns a disposable that is kept in Disposables. The update button
        /// is only localised when it exists.
        /// </summary>
        private void Localize()
        {
            Disposables.Add(Localizer.Localize(_licenceLabel, () => _licenceLabel.Text, "CommonTerms.LicensesNote"));

            Disposables.Add(_licenceButton.Localize("CommonTerms.LicenseLabel"));
            if (_updateFeatureAvailable)
            {
                Disposables.Add(_updateCheckButton.Localize("CommonTerms.UpdateServiceCheck"));
            }
            Disposables.Add(_closeLabel.Localize("CommonTerms.OK"));

            // The close button is bound to CloseCommand through AttachObserver, which runs it once
            // per click.
            Disposables.Add(_closeButton.AttachObserver(_vm.CloseCommand));
            // The licence link opens the licences in the browser (xdg-open) in place of the label URI:
            // connected before GTK's own handler, which would take the link and stop the signal.
            _licenceButton.ActivateLink += [GLib.ConnectBefore] (o, args) => { args.RetVal = true; _vm.OpenLicence.Execute(null); };
            if (_updateFeatureAvailable)
            {
                _updateCheckButton.Clicked += HandleUpdateButtonClicked;
                // Unhooking the Clicked handler is registered as a disposable, so it runs when the
                // view's Disposables are disposed.
                Disposables.Add(Disposable.Create(UnhookUpdateButton));
            }
        }

        private void HandleUpdateButtonClicked(object sender, EventArgs e)
        {
            _vm.UpdateCheckCommand.Execute(null);
        }

        private void HandleCloseButtonClicked(object sender, EventArgs e)
        {
            _vm.CloseCommand.Execute(null);
        }

        private string FormatAbout()
        {
            var stringBuilder = new StringBuilder();
            foreach (var line in FormatAboutLines())
            {
                stringBuilder.AppendLine(line);
            }

            return stringBuilder.ToString().Trim();
        }

        private IEnumerable<string> FormatAboutLines()
        {
            yield return string.Format(CultureInfo.CurrentCulture.NumberFormat, "{0} - {1} ",
                Localizer.GetString("CommonTerms.ApplicationName"),
                Localizer.GetString("CommonTerms.Application.Description"));

            var assembly = Assembly.GetExecutingAssembly();
            // The version line combines the executing assembly's version with the process
            // architecture, inserted into a localised pattern.
            yield return string.Format(Localizer.GetString("CommonTerms.AboutDialogVersion"), $"{assembly.GetName().Version} {Velbebex.Common.Types.Platform.HostOS.ProcessArchitecture}");

            yield return (System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute)) as
                AssemblyCopyrightAttribute)?.Copyright;

            yield return string.Empty;

            if (!_vm.Connected)
            {
                yield return Localizer.GetString("CommonTerms.DeviceNotConnected");
                yield break;
            }

            yield return $"{Localizer.GetString("DeviceInfo.Model")}: {_vm.DeviceModel}";
            yield return $"{Localizer.GetString("DeviceInfo.SerialNumber")}: {_vm.SerialNumber}";
            yield return $"{Localizer.GetString("DeviceInfo.DriverVersion")}: {_vm.DriverVersion}";

            if (!_vm.HasExtendedInfo)
            {
                yield break;
            }

            // The USB version uses format F1, so a numeric 2 shows as 2.0. Non-USB devices show
            // the port instead.
            yield return _vm.IsUSBPort
                ? $"{Localizer.GetString("DeviceInfo.UsbVersion")}: {_vm.USBVersion:F1}"
                : $"{Localizer.GetString("DeviceInfo.Port")}: {_vm.Port}";

            yield return $"{Localizer.GetString("DeviceInfo.CalibrationDate")}: {_vm.CalibrationDate}";
            yield return $"{Localizer.GetString("DeviceInfo.HardwareVersion")}: {_vm.HardwareVersion}";
            
            // Builds a single firmware line: the label appears once, before the first non-empty
            // version, and later versions are joined with " / ". For example, firmware "1.2",
            // empty FPGA, FPGA2 "3" and front panel "4" give "<label>: 1.2 / 3 / 4". With only
            // FPGA "5", the label is prefixed to 5.
            var firmwares = new StringBuilder();            
            if (_vm.FirmwareVersion != string.Empty)
            {
                firmwares.Append($"{Localizer.GetString("DeviceInfo.FirmwareVersion")}: {_vm.FirmwareVersion}");
            }
            if (!string.IsNullOrEmpty(_vm.FpgaVersion))
            {
                firmwares.Append(firmwares.Length > 0
                    ? " / " + _vm.FpgaVersion
                    : Localizer.GetString("DeviceInfo.FirmwareVersion") + ": " + _vm.FpgaVersion);
            }
            if (!string.IsNullOrEmpty(_vm.FpgaVersion2))
            {
                firmwares.Append(firmwares.Length > 0
                    ? " / " + _vm.FpgaVersion2
                    : Localizer.GetString("DeviceInfo.FirmwareVersion") + ": " + _vm.FpgaVersion2);
            }
            if (!string.IsNullOrEmpty(_vm.FrontPanelFirmwareVersion))
            {
                firmwares.Append(firmwares.Length > 0
                    ? " / " + _vm.FrontPanelFirmwareVersion
                    : Localizer.GetString("DeviceInfo.FirmwareVersion") + ": " +
                      _vm.FrontPanelFirmwareVersion);
            }

            // If no version was appended, this is an empty string, and FormatAbout's Trim removes
            // it as a trailing blank.
            yield return firmwares.ToString();
        }

        private void UnhookCloseButton()
        {
            _closeButton.Clicked -= HandleCloseButtonClicked;
        }
        private void UnhookUpdateButton()
        {
            _updateCheckButton.Clicked -= HandleUpdateButtonClicked;
        }

    }
}
