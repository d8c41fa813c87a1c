/*
 * Presents the extended vehicle-details properties in a light-box dialog with OK and Cancel
 * buttons underneath. The constructor builds the content first, then binds the localized title and
 * wires the two buttons to the view model's Ok and Cancel. Binding comes second because the button
 * fields are filled during content building. Widgets and subscriptions go into the Disposables
 * collection provided by LightBoxView.
 */
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.GTK;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;

namespace GarraRio.GTK.VehicleDetails
{
    public class ExtendedVehicleDetailsView : LightBoxView
    {
        readonly ExtendedVehicleDetailsViewModel       _mExtendedVehicleDetailsvm;
        readonly IViewLocator                    _iViewLocator;
        FixedButton _mOKbutton;
        FixedButton _mCancelbutton;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel">Reference of ExendedVehicleDetailsViewModel</param>
        public ExtendedVehicleDetailsView(ExtendedVehicleDetailsViewModel viewModel) : base(viewModel)
        {
            _mExtendedVehicleDetailsvm    = viewModel;
            // Resolved before _InitializeComponents, which uses it to create the properties view.
            _iViewLocator  = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);

            _InitializeComponents();
            _AttachViewModelComponent();

            // Fixes the dialog width at 725 after the content is built.
            int mWidthRequest       = 725;

            WidthRequest            = mWidthRequest;

        }

        void _AttachViewModelComponent()
        {
            // The title's resource key comes from the view model rather than a fixed string.
            Disposables.Add(Title.Localize(_mExtendedVehicleDetailsvm.TitleResourceString));
            // Runs after _InitializeComponents because _mOKbutton and _mCancelbutton are only set
            // there.
            Disposables.Add(ButtonExtensions.AttachObserver(_mOKbutton, _mExtendedVehicleDetailsvm.Ok));
            Disposables.Add(ButtonExtensions.AttachObserver(_mCancelbutton, _mExtendedVehicleDetailsvm.Cancel));
        }

        void _InitializeComponents()
        {
            // The trailing false is passed through as the properties view's
            // requiredForUploadMarkerVisible argument, so the upload markers are hidden in this
            // dialog.
            var myExtendedVehicleDetails = _iViewLocator?.CreateView(_mExtendedVehicleDetailsvm.ExtendedVehicleDetailsPropertiesVm.GetType()
                                                       , _mExtendedVehicleDetailsvm.ExtendedVehicleDetailsPropertiesVm, false)
                                               as ExtendedVehicleDetailsPropertiesView;
            myExtendedVehicleDetails.Margin = 5;
            Disposables.Add(myExtendedVehicleDetails);
            Content.Add(myExtendedVehicleDetails);

            // Two equal columns, with OK aligned to the start of the left column and Cancel to the
            // end of the right, place the buttons at opposite edges.
            var myButtons = new Grid
            {
                Halign          = Align.Fill,
                Valign          = Align.End,
                ColumnHomogeneous = true,
                MarginLeft = 9,
                MarginRight = 9,
            };
            _mOKbutton = new FixedButton(true,true)
            {
                HeightRequest   = 52,
                WidthRequest    = 150,
                MarginLeft = 9,
                Halign  = Align.Start,
                Valign = Align.End
            };
            // The localization subscription and the button are registered separately so both are
            // released.
            Disposables.Add(_mOKbutton.Localize("CommonTerms.OK"));
            Disposables.Add(_mOKbutton);
            _mCancelbutton = new FixedButton(true,true)
            {
                HeightRequest   = 52,
                WidthRequest    = 150,
                MarginRight     = 9,
                Halign  = Align.End,
                Valign = Align.End
            };
            Disposables.Add(_mCancelbutton.Localize("CommonTerms.Cancel"));
            Disposables.Add(_mCancelbutton);
            
            myButtons.Attach(_mOKbutton,0,0,1,1);
            myButtons.Attach(_mCancelbutton, 1, 0, 1, 1);
            Content.Add(myButtons);
            // Applied after both the properties view and the button row are added.
            Content.Margin = 8;
        }
    }
}
