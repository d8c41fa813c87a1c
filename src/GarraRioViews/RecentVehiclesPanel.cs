/*
 * Builds one row of the vehicle details form: a caption, an auto-complete list of recent vehicles
 * and a Clear button, all driven by a RecentVehiclesViewModel. The auto-complete view is not
 * constructed here but is resolved through the IViewLocator from the runtime type of the nested
 * RecentVehiclesVm. The constructor must run BuildForm before AttachObservers, because the latter
 * binds the Clear button that BuildForm creates. Widgets, localization subscriptions, the command
 * binding and the size handler removal all go into one CompositeDisposable released in Dispose.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.VehicleDetails;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.ViewModels.VehicleDetails.Properties;
using Rectangle = Cairo.Rectangle;
using Window = Gtk.Window;


namespace GarraRioViews
{
    internal sealed class RecentVehiclesPanel : Grid
    {
        private readonly RecentVehiclesViewModel m_RecentVehicles;
        private readonly CompositeDisposable m_CompositeDisposable;
        private readonly IViewLocator m_ViewLocator;

        private FixedButton m_ClearAllButton;
        
        
        public RecentVehiclesPanel(RecentVehiclesViewModel recentVehicles)
        {
            m_RecentVehicles = recentVehicles;
            // Resolved once per panel from the default container instance; BuildForm then uses it
            // to create the auto-complete view.
            m_ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
            m_CompositeDisposable = new CompositeDisposable();
            BuildForm();
            AttachObservers();
        }

        private void BuildForm()
        {
            //Label
            var labelBox = GetFixedBox("VehicleDetails.RecentVehicles");
            Attach(labelBox, 0, 0, 1, 1);
            
            //AutoComplete
            var autoComplete = m_ViewLocator.CreateView(m_RecentVehicles.RecentVehiclesVm.GetType(), m_RecentVehicles.RecentVehiclesVm) as RecentVehicleAutoCompleteListBoxView;
            // Because of the as cast, the located view must be a
            // RecentVehicleAutoCompleteListBoxView; any other type leaves autoComplete null, and
            // this line then throws.
            autoComplete.HeightRequest = 22;
            autoComplete.Halign=Align.Fill;
            autoComplete.Valign=Align.Center;
            // The handler is removed through the disposable registered next, so the
            // auto-complete's size events stop reaching the panel once it is disposed.
            autoComplete.SizeAllocated += OnAutoCompleteSizeAllocated;
            m_CompositeDisposable.Add(Disposable.Create(()=>autoComplete.SizeAllocated-=OnAutoCompleteSizeAllocated));
            
            m_CompositeDisposable.Add(autoComplete);
            Attach(autoComplete, 1, 0, 1, 1);
            
            //Clear
            m_ClearAllButton = new FixedButton(true, true)
            {
                WidthRequest = 128,
                HeightRequest = 22,
                Halign = Align.End,
                Valign = Align.Center,
                Name = "ClearButton",
                MarginLeft = 16
            };
            // Localize returns a subscription for the caption text, which is disposed with the
            // panel along with the button itself.
            m_CompositeDisposable.Add(m_ClearAllButton.Localize("VehicleDetails.ClearDetails"));
            m_CompositeDisposable.Add(m_ClearAllButton);
            
            Attach(m_ClearAllButton, 2, 0, 1, 1);
            
        }

        private void AttachObservers()
        {
            // Binding the button to ClearDetails yields a disposable, so the command link ends
            // when the panel is disposed.
            m_CompositeDisposable.Add(m_ClearAllButton.AttachObserver(m_RecentVehicles.ClearDetails));
        }
        
        /// <summary>
        /// Keeps the requested width of the auto complete list box in step
        /// with the width it has been allocated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnAutoCompleteSizeAllocated(object sender, SizeAllocatedArgs args)
        {
            if (sender is RecentVehicleAutoCompleteListBoxView vehicleAutoCompleteListBoxView)
            {
                // For example, an allocation 300 pixels wide sets WidthRequest to 300, so later
                // layout passes request at least the width last given. Senders of other types are
                // ignored.
                vehicleAutoCompleteListBoxView.WidthRequest = args.Allocation.Width;
            }
        }
        
        /// <summary>
        /// Returns a fixed size box holding a localized caption label.
        /// </summary>
        /// <param name="caption">Localization key of the caption text</param>
        /// <param name="captionContent">Not used.</param>
        /// <returns></returns>
        private FixedBox GetFixedBox(string caption, string captionContent = "")
        {
            Label someLabel = new Label()
                {Halign = Align.Start, Valign = Align.Center};
            // The localization subscription is owned by the panel, not by the returned box, so it
            // lives until the panel is disposed.
            m_CompositeDisposable.Add(someLabel.Localize(caption));
            
            // A fixed 140 by 15 pixel box keeps the caption column the same width whatever the
            // localized text length.
            FixedBox fixedBox = new FixedBox(true, true)
            {
                Halign = Align.Start,
                Valign = Align.Center,
                HeightRequest = 15,
                WidthRequest = 140,
            };
            m_CompositeDisposable.Add(fixedBox);
            fixedBox.Add(someLabel);
            return fixedBox;
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // A managed dispose releases every collected widget, subscription and handler removal;
            // the base dispose runs either way.
            if (disposing)
            {
                m_CompositeDisposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
