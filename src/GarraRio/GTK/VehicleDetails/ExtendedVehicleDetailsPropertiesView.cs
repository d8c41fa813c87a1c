/*
 * Stacks four child views in one column, one per row: recent vehicles, common details,
 * vehicle-type details and power-train details. Each is created by the view locator from its child
 * view model. The marker-visibility flag is passed only to the vehicle-type and power-train views.
 * All children are collected in one CompositeDisposable, which is disposed when the widget's
 * Destroyed event fires rather than in a Dispose override.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.VehicleDetails;

namespace GarraRio.GTK.VehicleDetails
{
    public class ExtendedVehicleDetailsPropertiesView : Grid
    {
        readonly ExtendedVehicleDetailsPropertiesViewModel _mViewModel;
        readonly CompositeDisposable _mDisposable;
        readonly IViewLocator _iViewLocator;
        /// <summary>
        /// Forwarded to the vehicle-type and power-train views when they are created.
        /// </summary>
        readonly bool _requiredForUploadMarkerVisible;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel">Reference of corresponding ViewModel</param>
        public ExtendedVehicleDetailsPropertiesView(ExtendedVehicleDetailsPropertiesViewModel viewModel, bool requiredForUploadMarkerVisible)
        {
            _mViewModel         = viewModel;
            _requiredForUploadMarkerVisible = requiredForUploadMarkerVisible;
            _iViewLocator       = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
            _mDisposable       = new CompositeDisposable();
            // Ties disposal of every child view to widget destruction.
            Destroyed += (sender, e) => _mDisposable.Dispose();
            _InitializeComponents();
        }

        void _InitializeComponents()
        {
            // Puts 5 pixels between the four stacked rows.
            RowSpacing = 5;

            // A failed `as` cast leaves null, and that null is still added and attached.
            var myRecentVehicles = _iViewLocator.CreateView(_mViewModel.RecentVehiclesVm.GetType()
                                                    , _mViewModel.RecentVehiclesVm
                                                    ) as GarraRioViews.RecentVehiclesPanel;
            _mDisposable.Add(myRecentVehicles);
            Attach(myRecentVehicles, 0, 0, 1, 1);

            var myCommonDetails = _iViewLocator.CreateView(_mViewModel.CommonDetailsVm.GetType()
                                                  , _mViewModel.CommonDetailsVm)
                                                    as CommonDetailsView;
            _mDisposable.Add(myCommonDetails);
            Attach(myCommonDetails, 0, 1, 1, 1);

            // The extra argument after the view model carries the upload-marker flag to this view.
            var myVehicleType = _iViewLocator.CreateView(_mViewModel.VehicleTypeDetailsVm.GetType()
                                                , _mViewModel.VehicleTypeDetailsVm, _requiredForUploadMarkerVisible)
                                           as VehicleTypeDetailsView;
            _mDisposable.Add(myVehicleType);
            Attach(myVehicleType, 0, 2, 1, 1);

            // Row 3 is the last row in the column.
            var myPowerTrain = _iViewLocator.CreateView(_mViewModel.PowerTrainDetailsVm.GetType()
                                                   , _mViewModel.PowerTrainDetailsVm, _requiredForUploadMarkerVisible) as PowerTrainDetailsView;
            _mDisposable.Add(myPowerTrain);
            Attach(myPowerTrain, 0, 3, 1, 1);
        }
    }
}
