/*
 * Hosts the zoom overview as a floating panel that holds the graph view, the area-select and pan
 * buttons, a context help button and a reset-zoom button. Child views come from the view locator
 * for the view model's sub-view-models, and each one found is added to a single
 * CompositeDisposable. The panel's visibility follows the view model's IsShowing property through
 * SetVisible, and closing the panel runs the ViewClosed command. When the panel is narrower than
 * 280 pixels, every labelled image button inside collapses its label, and wider allocations
 * restore them.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Awg.ZoomOverview;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using CompositeDisposable = System.Reactive.Disposables.CompositeDisposable;

namespace GarraRioViews
{
    sealed class AwgZoomOverviewView : FloatingPanel
    {
        Widget _view;
        ContextHelpButton _contextHelp;
        
        /// <summary>
        /// Resolved per instance and used only while building the content in
        /// GenerateMainContainerWidget.
        /// </summary>
        readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        
        private readonly AwgZoomOverviewViewModel _viewModel;

        private readonly CompositeDisposable _disposable = new();

        public AwgZoomOverviewView(AwgZoomOverviewViewModel vm) : base(null, 1)
        {
            _viewModel = vm;
            
            CreateControls();
            SetupLocalisation();
            BuildUserInterface();
            
            _viewModel.Invalidate();
        }

        void CreateControls()
        {
            // Starts from the view model's state; later changes arrive through SetVisible. The
            // AwgView's ShowAll must not show it while hidden.
            Visible = _viewModel.IsShowing;
            NoShowAll = !_viewModel.IsShowing;

            // Size the panel uses in its restored state; 180 by 100 matches the content grid's
            // 100-pixel height request.
            RestoredHeight = 100;
            RestoredWidth = 180;
            GrabBoxesEnabled = true;
            GrabEnabled = true;
            
            ContentBox.Child = GenerateMainContainerWidget();
            
            Closed += OnClose;
            // Disposal detaches the Closed handler registered above.
            _disposable.Add(Disposable.Create(ResetWidget));
        }

        Widget GenerateMainContainerWidget()
        {
            var root = new Grid
            {
                HeightRequest = 100
            };
            
            // Graph Image
            if (_viewLocator.CreateView(_viewModel.ZoomOverviewGraphViewModel) is Widget view)
            {
                _view = view;
                _view.Margin = 3;
                _disposable.Add(_view);
                root.Attach(_view, 0, 0, 3, 1);
            }

            var submenu = new HBox();
            var submenuContainer = new HBox();
            
            // Area select button
            if (_viewLocator.CreateView(_viewModel.AreaSelectViewModel) is Widget areaSelectView)
            {
                _disposable.Add(areaSelectView);
                areaSelectView.MarginBottom = 5;
                areaSelectView.MarginLeft = 5;
                areaSelectView.MarginRight = 5;
                
                submenuContainer.PackStart(areaSelectView, false, false, 0);
            }
            
            // Pan 'button'
            if (_viewLocator.CreateView(_viewModel.AwgPanViewModel) is Widget panView)
            {
                _disposable.Add(panView);
                panView.MarginBottom = 5;
                panView.MarginRight = 5;
                
                submenuContainer.PackStart(panView, false, false, 0);
            }

            // Create an internal layout to handle alignment w/in the layout
            Layout columnLayout = new(null, null)
            {
                submenuContainer
            };
            submenu.PackStart(columnLayout, true, true, 0);

            // Context Help
            _contextHelp = new("ContextHelp.AwgZoomOverview", "IconsImages.General_InfoButton_alpha_40x40")
            {
                Halign = Align.End,
                Valign = Align.Center,
                Vexpand = false,
                Hexpand = false,
                
                MarginBottom = 5,
                MarginRight = 5
            };
            _disposable.Add(_contextHelp);
            // PackEnd places items from the right, so the context help button packed first sits at
            // the far right, with reset zoom to its left.
            submenu.PackEnd(_contextHelp, false, false, 0);
            
            // Reset Zoom button
            if (_viewLocator.CreateView(_viewModel.AwgResetZoomViewModel) is Widget resetZoomView)
            {
                _disposable.Add(resetZoomView);
                resetZoomView.MarginBottom = 5;
                resetZoomView.MarginRight = 5;
                resetZoomView.Halign = Align.End;
                resetZoomView.Hexpand = false;
                
                submenu.PackEnd(resetZoomView, false, false, 0);
            }

            // The button row goes in row 1, column 0, below the graph.
            root.Attach(submenu, 0, 1, 1, 1);

            return root;
        }

        void SetupLocalisation()
        {
            // Keeps the panel title bound to the localised string for this key until disposal.
            _disposable.Add(this.Localize(() => Title, "SigGen.Awg.Zoom"));
        }

        void BuildUserInterface()
        {
            // Every change of IsShowing is passed to SetVisible.
            _disposable.Add(_viewModel.AttachMethodUp( 
                () => _viewModel.IsShowing,
                SetVisible));
        }

        void SetVisible(bool visible)
        {
            // Nothing happens when the state is unchanged or the panel has no parent layout yet.
            if (visible == Visible || parentLayout == null)
            {
                return;
            }
            
            Visible = visible;
            // Kept opposite to Visible, so a parent's ShowAll cannot reveal the panel while it is
            // hidden.
            NoShowAll = !visible;

            if (!visible)
            {
                return;
            }

            ShowAll();
            
            // Moves the panel to the top-right corner of the parent layout. For example, a
            // 600-pixel parent and a 180-pixel panel give x = 420.
            int x = parentLayout.AllocatedWidth - AllocatedWidth;
            parentLayout.Move(this, x, 0);
        }

        private void OnClose()
        {
            // Lets the view model react to the user closing the panel; the command is given a null
            // parameter.
            _viewModel.ViewClosed.Execute(null);
        }

        protected override void OnSizeAllocated(Rectangle allocation)
        {
            int cutoffWidth = 280;
            // For example, a 250-pixel allocation collapses the labels and a 300-pixel one
            // restores them. The check repeats on every allocation.
            bool collapse = allocation.Width < cutoffWidth;

            foreach (ThemedImageLabelButton widget in WidgetTreeCollector.GetDescendants<ThemedImageLabelButton>(this))
            {
                if (collapse)
                {
                    widget.CollapseLabel();
                }
                else
                {
                    widget.RestoreLabel();
                }
            }
            
            base.OnSizeAllocated(allocation);
        }

        protected override bool OnButtonPressEvent(EventButton e)
        {
            return base.OnButtonPressEvent(e);
        }

        protected override bool OnButtonReleaseEvent(EventButton e)
        {
            // Returning true marks the release as handled, so it is not passed on to parent
            // widgets, whereas presses still go through the base handler.
            return true;
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposable.Dispose();
            }
            
            base.Dispose(disposing);
        }
        private void ResetWidget()
        {
            Closed -= OnClose;
        }
    }
}
