/*
 * Shows a resizable light-box dialog that holds the vehicle-details properties view above a row
 * with an OK button and a Cancel button, and it sizes itself from the properties view model's
 * channel count. The constructor builds the widgets, binds the title and the buttons to the view
 * model, and then works out the height. Widgets and bindings made here go into the inherited
 * Disposables collection.
 */
using Gdk;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.VehicleDetails;
using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using System.Reactive.Disposables;

namespace GarraRio.GTK.VehicleDetails
{
    public class VehicleDetailsView : ResizableLightBoxView
    {
        private readonly VehicleDetailsViewModel viewModel;
        private readonly IViewLocator viewLocator;

        private FixedButton okButton;
        private FixedButton cancelButton;

        public VehicleDetailsView(VehicleDetailsViewModel viewModel) : base(viewModel)
        {
            viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

            this.viewModel = viewModel;

            // CreateContent must run before BindViewModels, because the binding attaches observers
            // to okButton and cancelButton, and those fields are only assigned while the buttons
            // are built.
            CreateContent();
            BindViewModels();
            this.viewModel.Invalidate();

            var marginVerticalSpace = 0;
            // Each channel adds 27 pixels, so four channels give 108 and a maximum height of 575 +
            // 108 = 683. With no properties view model, or with zero channels, the margin stays 0.
            marginVerticalSpace = CalculateMarginSpace(marginVerticalSpace);
            var idealHeight = 550 + 25;

            // When channel labels and notes are hidden, the channel margin is dropped and the
            // height becomes a fixed 450. The width stays 725 in both cases.
            if (!this.viewModel.ChannelLabelsAndNotesVisible)
            {
                marginVerticalSpace = 0;
                idealHeight = 450;
            }

            MaxWidth = 725;
            MaxHeight = idealHeight + marginVerticalSpace;
            AdjustSize(725, idealHeight + marginVerticalSpace);
        }

        private void BindViewModels()
        {
            Disposables.Add(Title.Localize(viewModel.TitleResourceString));

            Disposables.Add(okButton.AttachObserver(viewModel.OK));
            Disposables.Add(cancelButton.AttachObserver(viewModel.Cancel));
        }

        private void CreateContent()
        {
            CreateVehicleDetailsPropertiesView();
            CreateButtons();
        }

        private void CreateVehicleDetailsPropertiesView()
        {
            var propertyVm = viewModel.VehicleDetailsPropertiesVm;
            // The located view is null when no locator was resolved or when the created view is of
            // another type, and the margins are only set when it is present.
            var view = viewLocator?.CreateView(propertyVm.GetType(), propertyVm) as VehicleDetailsPropertiesView;

            if (view is not null)
            {
                view.MarginLeft = 9;
                view.MarginTop = 5;
                view.MarginBottom = 5;
                view.Halign = Align.Fill;
            }

            Disposables.Add(view);
            Content.Add(view);
        }

        private void CreateButtons()
        {
            // Homogeneous columns give the two buttons equal halves, with OK at the left edge of
            // column 0 and Cancel at the right edge of column 1.
            Grid grid = new()
            {
                Halign = Align.Fill,
                Valign = Align.End,
                ColumnHomogeneous = true,
                Margin = 5
            };

            okButton = new(true, true)
            {
                HeightRequest = 52,
                WidthRequest = 150,
                MarginLeft = 9,
                Halign = Align.Start,
                Valign = Align.End
            };
            Disposables.Add(okButton.Localize("CommonTerms.OK"));
            Disposables.Add(okButton);

            cancelButton = new(true, true)
            {
                HeightRequest = 52,
                WidthRequest = 150,
                MarginRight = 9,
                Halign = Align.End,
                Valign = Align.End
            };
            Disposables.Add(cancelButton.Localize("CommonTerms.Cancel"));
            Disposables.Add(cancelButton);

            grid.Attach(okButton, 0, 0, 1, 1);
            grid.Attach(cancelButton, 1, 0, 1, 1);

            Content.Add(grid);
        }

        private int CalculateMarginSpace(int marginSpace)
        {
            if (viewModel.VehicleDetailsPropertiesVm != null)
            {
                if (viewModel.VehicleDetailsPropertiesVm?.ChannelCount != 0)
                {
                    marginSpace = 27 * (viewModel.VehicleDetailsPropertiesVm.ChannelCount);
                }
            }
            return marginSpace;

        }

        /// <summary>
        /// Returning true tells GTK the button release was handled, so it is not passed on to
        /// further handlers.
        /// </summary>
        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            return true;
        }
    }
}
