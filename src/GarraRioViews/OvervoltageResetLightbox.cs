/*
 * A lightbox that lists the state of each channel after an overvoltage trip and offers two
 * actions. InitializeContent builds a message, a scroll area and a button row, applies CSS, sizes
 * the box from the number of statuses and shows it. SubscribeEvents then localizes the title,
 * binds both buttons to view-model commands and adds one located row view per status. Every
 * binding, localization and child widget is collected in one CompositeDisposable, which is
 * released in Dispose.
 */
using Velbebex.ViewModels.Dialogs.Overvoltage;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using System;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Controls;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Dialogs;
using System.Reactive.Disposables;
using Velbebex.MVVM.Resources;
using GarraRio.GTK.Controls.Themed;

namespace GarraRioViews
{
    internal sealed class OvervoltageResetLightbox : LightBoxView
    {
        #region Fields

        /// <summary>
        /// The height given to one channel row. Both the scroll area and the overall height request
        /// are worked out from it.
        /// </summary>
        private const int trippedChannelHeight = 41;

        /// <summary>
        /// Its Statuses list controls how many rows are created and how tall the dialog is.
        /// </summary>
        private readonly OvervoltageResetConfirmationViewModel vm;

        private FixedButton SwitchTo50OhmButton;
        private FixedButton CancelButton;
        private VBox possibleTrippedChannels;
        /// <summary>
        /// Used as the margin for both buttons, not only for the Cancel button.
        /// </summary>
        private readonly int cancelButtonMargin = 10;
        /// <summary>
        /// The gap between rows in the homogeneous VBox, which gives every row the same height.
        /// </summary>
        private readonly int trippedChannelSpace = 10;

        private readonly IViewLocator ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private string template =>
@"
.overvoltage_lightbox_content {
  border-bottom-left-radius: {{$largeCornerRadius}};
  border-bottom-right-radius: {{$largeCornerRadius}};
}

.buttonBox {
  background-color: {{BackwashColor}};
}
";

        #endregion Fields
        #region Constructors

        public OvervoltageResetLightbox(OvervoltageResetConfirmationViewModel vm) : base(vm)
        {
            this.vm = vm;
            InitializeContent();
            SubscribeEvents();
        }
        #endregion Constructors
        #region Initialize

        private void InitializeContent()
        {
            var message = new Label
            {
                Halign = Align.Fill,
                Hexpand = true,
                Justify = Justification.Center,
                MarginLeft = 5,
                MarginRight = 5,
                Valign = Align.Start,
            };
            // The label text follows the localization key. The returned subscription is disposed
            // with the lightbox.
            disposables.Add(message.Localize("Channel.OvervoltageTripDialogView_Message", false));

            var scrollbox = new ThemedSlider(true, false, false, null, null)
            {
                Vexpand = true,
                Valign = Align.Fill,
                MarginTop = 10,
                HeightRequest = Math.Min(vm.Statuses.Count, 4) * trippedChannelHeight
            };
            disposables.Add(scrollbox);

            // Homogeneous, so every channel row gets the same height, with the set spacing between
            // rows.
            possibleTrippedChannels = new VBox(true, trippedChannelSpace);
            scrollbox.Add(possibleTrippedChannels);

            var buttonbox = CreateButtonBox();
            var innerbox = new VBox
            {
                Vexpand = true,
                Valign = Align.Fill,
                Margin = 2
            };

            VBox content = this.Content;
            Box relativebox = new Box(Orientation.Horizontal, 0);
            relativebox.Add(innerbox);
            content.Add(relativebox);

            innerbox.PackStart(message, false, false, 0);
            innerbox.PackStart(scrollbox, true, true, 0);
            innerbox.PackStart(buttonbox, false, false, 0);

            int height;
            
            using (var gtkStyling = new ThemeCssProvider(template, null))
            {
                // Styles the button row and the content box, including the content box's rounded
                // bottom corners. The provider is disposed once both widgets are themed.
                gtkStyling.ThemeWidget(buttonbox, "buttonBox", false);
                gtkStyling.ThemeWidget(Content, "overvoltage_lightbox_content", false);
            }
            height = GetHeightRequest();

            // The width stays at the current allocation, and the height is capped at 400. For
            // example, 8 statuses ask for 55 + 328 + 45 = 428, which is capped to 400.
            this.SetSizeRequest(this.Allocation.Width, Math.Min(height, 400));
            // This runs before the rows exist, so PopulateTrippedStatuses has to show each row it
            // adds itself.
            ShowAll();
        }

        private int GetHeightRequest()
        {
            // Counts every status, unlike the scroll area, which stops at four rows. For example,
            // 3 statuses give 55 + 123 + 45 = 223.
            int channelsHeight = vm.Statuses.Count * trippedChannelHeight;
            int buttonsHeight = 45;

            return 55 + channelsHeight + buttonsHeight;
        }

        private Widget CreateButtonBox()
        {
            HBox buttonbox = new HBox
            {
                Vexpand = false,
            };
            CancelButton = new FixedButton(true, true) { WidthRequest = 150, HeightRequest = 22, Valign = Align.Center, Margin = cancelButtonMargin };
            disposables.Add(CancelButton);
            // The left-hand button shows the SwitchToDC text, and SubscribeEvents binds it to the
            // Cancel command.
            disposables.Add(CancelButton.Localize("Channel.OvervoltageTripDialogView_SwitchToDC"));
            SwitchTo50OhmButton = new FixedButton(true, true) { WidthRequest = 150, HeightRequest = 22, Valign = Align.Center, Margin = cancelButtonMargin };
            disposables.Add(SwitchTo50OhmButton);
            disposables.Add(SwitchTo50OhmButton.Localize("Channel.OvervoltageTripDialogView_AttemptResetTo50Ohm"));
            buttonbox.PackStart(CancelButton, false, false, 0);
            // PackEnd places this button at the far right of the row, opposite the other button.
            buttonbox.PackEnd(SwitchTo50OhmButton, false, false, 0);

            return buttonbox;
        }

        #endregion Initialize
        #region Events

        private void SubscribeEvents()
        {
            disposables.Add(Title.Localize(vm.TitleResourceString, false));
            // Each AttachObserver binding is kept in the disposables, so the commands are released
            // with the lightbox.
            disposables.Add(SwitchTo50OhmButton.AttachObserver(vm.SwitchTo50Ohm));
            disposables.Add(CancelButton.AttachObserver(vm.Cancel));

            PopulateTrippedStatuses();
        }

        private void PopulateTrippedStatuses()
        {
            // The foreach casts every status to ChannelOvervoltageTripItemViewModel, so each item
            // must be of that type.
            foreach (ChannelOvervoltageTripItemViewModel item in vm.Statuses)
            {
                Widget childView = ViewLocator.CreateView(item.GetType(), item) as Widget;
                // A status for which the locator returns no Widget is left out of the list and
                // adds no row.
                if(childView != null)
                {
                    childView.Halign = Align.Center;
                    possibleTrippedChannels.PackStart(childView, false, false, 0);
                    // Needed because ShowAll on the lightbox has already run by the time these
                    // rows are added.
                    childView.ShowAll();
                    disposables.Add(childView);
                }
            }
        }

        #endregion  Events
        #region Overrides

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Overrides
    }
}
