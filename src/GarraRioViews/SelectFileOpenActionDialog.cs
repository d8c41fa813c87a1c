/*
 * Adds generic select-file open and save dialogs, two simple paste-path dialogs, the mapping from
 * GTK responses to service results, a dialog base and a styled light-box container. The
 * select-file dialogs take their filter, starting directory and, for open, multi-select from their
 * view models. On request they build either a paste-path dialog or a GTK chooser. The paste-path
 * dialogs publish typed text as ChosenPath and respond Ok from their button. DialogView ties a GTK
 * dialog's lifetime to its disposables and to GLib's unhandled-exception event. LightBoxView
 * builds a themed title-and-content layout that subclasses fill through Content.
 */
using System.IO;

using Gtk;

using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Dialogs.FileDialogs;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;

using Button = Gtk.Button;
using FileChooserAction = Gtk.FileChooserAction;
using IDisposable = System.IDisposable;

// ReSharper disable once CheckNamespace
namespace GarraRioViews
{
    #region Namespace: GarraRioViews
    internal sealed class SelectFileOpenDialog : FileDialogBase, IOpenFileDialog
    {
        public SelectFileOpenDialog(SelectFileOpenDialogViewModel viewModel, Window parent = null) : base(viewModel, parent)
        {
            FileDialogs.SetCommonOptions(this);
            FileDialogs.SetOpenOptions(this, viewModel.Filter);

            InitialDirectory = viewModel.Directory;
            // Stored now because CreateLinuxDialog reads it when the chooser is built.
            Multiselect = viewModel.IsMultiSelect;
        }

        #region Implementation of IOpenFileDialog
        public bool Multiselect { get; set; }
        public bool ShowReadOnly { get; set; }

        protected override DirectoryDialogView CreateWindowsDialog()
        {
            return new SimpleOpenFileDialogView { TransientFor = ParentWindow as Window };
        }
        protected override FileChooserDialog CreateLinuxDialog(object parentView)
        {
            return new FileChooserDialog(Title,
                parentView as Window,
                FileChooserAction.Open,
                "Cancel",
                ResponseType.Cancel,
                "Open",
                ResponseType.Accept)
            {
                SelectMultiple = Multiselect
            };
        }

        public Stream OpenFile()
        {
            // Read-only FileMode.Open stream on FileName; it throws if the file is absent, and the
            // caller must dispose it.
            return new FileStream(FileName, FileMode.Open, FileAccess.Read);
        }
        #endregion
    }
    #endregion

    #region Namespace: GarraRioViews
    /// <summary>
    /// T is only passed through to the view-model type; the dialog itself does not use it.
    /// </summary>
    internal sealed class SelectFileSaveDialog<T> : FileDialogBase, ISaveFileDialog
    {
        #region Implementation of ISaveFileDialog
        public bool CreatePrompt { get; set; }
        public bool OverwritePrompt { get; set; }
        #endregion

        public SelectFileSaveDialog(SelectFileSaveDialogViewModel<T> viewModel, Window parent = null) : base(viewModel, parent)
        {
            FileDialogs.SetCommonOptions(this);
            InitialDirectory = viewModel.Directory;
            FileDialogs.SetSaveOptions(this, viewModel.Filter);
        }

        protected override DirectoryDialogView CreateWindowsDialog()
        {
            return new SimpleSaveFileDialogView { TransientFor = ParentWindow as Window };
        }
        protected override FileChooserDialog CreateLinuxDialog(object parentView)
        {
            return new FileChooserDialog(Title,
                parentView as Window,
                FileChooserAction.Save,
                "Cancel",
                ResponseType.Cancel,
                "Save",
                ResponseType.Accept);
        }

        #region Overrides of FileDialogBase
        protected override string FixExtension(string filename)
        {
            // Same 1-based rule as the other save dialogs: with extensions [".json"] and
            // FilterIndex 1, "setup" becomes "setup.json"; an out-of-range index, a null name or a
            // null list leaves the name as is.
            if (filename == null || extensions == null || extensions.Count <= FilterIndex - 1)
            {
                return filename;
            }
            return !filename.EndsWith(extensions[FilterIndex - 1]) 
                ? filename + extensions[FilterIndex - 1] 
                : base.FixExtension(filename);
        }
        #endregion
    }
    #endregion
}

// ReSharper disable once CheckNamespace
namespace GarraRio.GTK.Dialogs.FileDialogs
{
    #region Namespace: GarraRio.GTK.Dialogs.FileDialogs
    /// <summary>
    /// A default GtkDialog that mimics the default Linux GtkFileChooserDialog in order
    /// to have the same default behavior as Linux in Windows.
    /// </summary>
    public class SimpleOpenFileDialogView : DirectoryDialogView
    {
        public SimpleOpenFileDialogView()
        {
            var vBox = new VBox();
            vBox.PackStart(new Label("Paste Path"), false, false, 0);
            var pasteBox = new Entry();
            // ChosenPath follows every edit, so it holds the box's full text at the moment OK is
            // clicked, including an empty string if the box was cleared.
            pasteBox.Changed += (s, e) => { ChosenPath = pasteBox.Text; };
            var okButton = new FixedButton("OK", false, true);
            // Registered so the button is released with the dialog's disposables.
            Disposables.Add(okButton);
            // Responding Ok ends the dialog's Run loop with that response.
            okButton.Clicked += (s, e) => { Respond(ResponseType.Ok); };
            var hBox = new HBox();
            hBox.Add(pasteBox);
            hBox.Add(okButton);
            vBox.PackStart(hBox, true, true, 5);
            ContentArea.Add(vBox);
            // Only a minimum size; with Resizable off, the window keeps the size its contents
            // need.
            SetSizeRequest(100, 50);
            Resizable = false;
            Title = "Simple File chooser";
            ShowAll();
        }
    }
    #endregion

    #region Namespace: GarraRio.GTK.Dialogs.FileDialogs
    /// <summary>
    /// A default GtkDialog that mimics the default Linux GtkFileChooserDialog in order
    /// to have the same default behavior as Linux in Windows.
    /// </summary>
    public class SimpleSaveFileDialogView : DirectoryDialogView
    {
        public SimpleSaveFileDialogView()
        {
            var vBox = new VBox();
            vBox.PackStart(new Label("Paste Path"), false, false, 0);
            var pasteBox = new Entry();
            // Same wiring as the open variant: the typed text becomes ChosenPath and OK ends Run
            // with ResponseType.Ok.
            pasteBox.Changed += (s, e) => { ChosenPath = pasteBox.Text; };
            var okButton = new FixedButton("OK", false, true);
            Disposables.Add(okButton);
            okButton.Clicked += (s, e) => { Respond(ResponseType.Ok); };
            var hBox = new HBox();
            hBox.Add(pasteBox);
            hBox.Add(okButton);
            vBox.PackStart(hBox, true, true, 5);
            ContentArea.Add(vBox);
            SetSizeRequest(100, 50);
            Resizable = false;
            Title = "Simple File chooser";
            ShowAll();
        }
    }
    #endregion
}

// ReSharper disable once CheckNamespace
namespace GarraRio.GTK.DialogService
{
    #region Namespace: GarraRio.GTK.DialogService
    public static class GtkResponseExtension
    {
        public static Velbebex.Services.Dialogs.Result ToResult(this GtkResponse response)
        {
            // Apply, Yes, Ok and Accept count as affirmative, and No, Close, Cancel and Reject as
            // negative; None and any other response give Unspecified.
            return response switch
            {
                GtkResponse.GtkResponseApply or
                GtkResponse.GtkResponseYes or
                GtkResponse.GtkResponseOk or
                GtkResponse.GtkResponseAccept =>
                    Velbebex.Services.Dialogs.Result.Affirmative,

                GtkResponse.GtkResponseNo or
                GtkResponse.GtkResponseClose or
                GtkResponse.GtkResponseCancel or
                GtkResponse.GtkResponseReject =>
                    Velbebex.Services.Dialogs.Result.Negative,

                _ => Velbebex.Services.Dialogs.Result.Unspecified
            };
        }
    }
    #endregion

    #region Namespace: GarraRio.GTK.DialogService
    public class DialogView : Dialog, GarraRioViews.IDialogRunner
    {
        /// <summary>
        /// Disposed together with the dialog, so subclasses can add widgets or subscriptions that
        /// should live exactly as long as it does.
        /// </summary>
        protected System.Reactive.Disposables.CompositeDisposable Disposables { get; }
            = new System.Reactive.Disposables.CompositeDisposable();

        internal DialogView() : base()
        {
            // Each dialog subscribes to GLib's process-wide unhandled-exception event and is
            // unsubscribed only in Dispose(true).
            GLib.ExceptionManager.UnhandledException += exception_FilterOutException;
        }

        private void exception_FilterOutException(GLib.UnhandledExceptionArgs args)
        {
            // Any unhandled GLib exception, whether from this dialog or another, disposes this
            // dialog.
            Dispose();
        }

        #region Overrides of GtkDisposable
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooked first so that a later exception does not dispose an already disposed
                // dialog; owned disposables are then released before the GTK base.
                GLib.ExceptionManager.UnhandledException -= exception_FilterOutException;
                Disposables.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Implementation of IDialogRunner
        /// <summary>
        /// The explicit implementation lets the dialog service run the view through IDialogRunner;
        /// the result is the GTK response id as an int.
        /// </summary>
        int GarraRioViews.IDialogRunner.Run() => base.Run();
        #endregion
    }
    #endregion

    #region Namespace: GarraRio.GTK.DialogService
    public abstract class LightBoxView : VBox
    {
        /// <summary>
        /// A raw, non-interpolated literal, so the doubled braces stay in the text as written for
        /// ThemeCssProvider to process.
        /// </summary>
        private const string ChromeContainerStyle = """

            @define-color lbv_border_colour {{DialogBorderColor}};
            @define-color lbv_container_fg {{DialogForegroundColor}};
            @define-color lbv_container_bg {{DialogBackgroundColor}};
            @define-color lbv_title_container_fg {{DialogTitleForegroundColor}};
            @define-color lbv_title_container_bg {{DialogTitleBackgroundColor}};

            .lbv_titlecontainer {
              background-color: @lbv_title_container_bg;
              color: @lbv_title_container_fg;
              border:@lbv_title_container_bg;
              border-top-left-radius: {{$largeCornerRadius}};
              border-top-right-radius: {{$largeCornerRadius}};
              font-size: {{$mediumFont}};
            }

            .bordered_box {
              border-style: solid;
              border-width: 1px;
              border-color: @lbv_border_colour;
              border-radius: {{$largeCornerRadius}};
              background-image: none;
              color: @lbv_container_fg;
              background-color: @lbv_container_bg;
              padding: 0px;
              }
            """;

        protected readonly Velbebex.Interfaces.UI.ILightboxViewModel LightBoxViewModel;
        protected readonly System.Reactive.Disposables.CompositeDisposable Disposables;

        /// <summary>
        /// Created in the base constructor, so it is ready by the time a subclass constructor body
        /// runs.
        /// </summary>
        protected VBox Content;

        public Label Title { get; private set; }

        protected LightBoxView(Velbebex.Interfaces.UI.ILightboxViewModel vm)
        {
            LightBoxViewModel = vm;
            base.CanFocus = true;
            Disposables = new System.Reactive.Disposables.CompositeDisposable();

            // Runs from the base constructor, before any subclass constructor body.
            SetupImplementation();
        }

        private void SetupImplementation()
        {
            Hexpand = true;
            Halign = Align.Start;
            Vexpand = true;
            Valign = Align.Start;

            var container = new GarraRioViews.ThemeCssProvider(ChromeContainerStyle);

            // Define the outer light box container
            Name = "LightBoxOuterView";
            Orientation = Orientation.Vertical;
            // The outer box gets the bordered_box class; the title gets lbv_titlecontainer below.
            container.ThemeWidget(this, ["bordered_box"]);

            // Define the title label
            Title = new Label
            {
                Name = "Title",
                Text = "Lightbox Title",
                HeightRequest = 24,
                Vexpand = false,
                Valign = Align.End,
                Xalign = 0.02f
            };
            PackStart(Title, false, false, 0);
            // The provider is kept in Disposables so it is released with the view.
            Disposables.Add(container);
            container.ThemeWidget(Title, "lbv_titlecontainer");

            // Define the content box
            Content = new VBox
            {
                Name = "LightBoxContent",
                Vexpand = true,
                Valign = Align.Start,
                Hexpand = true,
                Halign = Align.Start
            };
            // Content takes the remaining space with expand and fill, while the title above is
            // packed without expanding.
            PackStart(Content, true, true, 0);
        }

        #region Overrides of GtkWidget
        protected override bool OnButtonReleaseEvent(Gdk.EventButton evnt)
        {
            // A click on the box takes keyboard focus, except while a Popover holds the grab, so
            // an open popover keeps focus.
            if (Grab.Current is not Popover)
                HasFocus = true;

            return base.OnButtonReleaseEvent(evnt);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the theme provider and anything that subclasses registered.
                Disposables.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
    #endregion
}
