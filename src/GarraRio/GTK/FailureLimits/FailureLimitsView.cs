/*
 * Lays out the failure-limit editor. A centred, localized heading spans the top, and beneath it
 * the upper-limit and lower-limit views sit side by side in two equal-width columns. The two child
 * views are not built directly: the view locator creates them from the runtime types of
 * UpperLimitsViewModel and LowerLimitsViewModel. The created widgets, the grid and the CSS
 * provider are disposed together with this view.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Gtk;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Color = Velbebex.Common.Types.Drawing.Color;

namespace GarraRio.GTK.FailureLimits
{
    public class FailureLimitsView : VBox
    {
        private readonly FailureLimitsViewModel _viewModel;
        private readonly IViewLocator              _viewLocator;
        private readonly ThemedCssProvider         _cssProvider;

        public FailureLimitsView(FailureLimitsViewModel vm)
        {
            // A null view model fails at once, before any widget is created.
            _viewModel = vm ?? throw new ArgumentNullException(nameof(vm));

            // The locator comes from the default IoC container rather than from the constructor,
            // so it must be registered before this view is built.
            _viewLocator = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IViewLocator>();
            _cssProvider = new ThemedCssProvider();
            _disposables.Add(_cssProvider);
            CreateGui();
        }

        #region Private methods

        private void CreateGui()
        {
            _helpLabel = new Label()
                                 {
                                     Halign = Align.Center,
                                     Hexpand = true
                                 };
            _disposables.Add(_helpLabel);
            _disposables.Add(_helpLabel.Localize(@"Measurements.FailureLimitsEditSettingsTitle"));

            _cssProvider.ThemeWidget(_helpLabel);

            // The view is chosen by the child view model's runtime type and built with that view
            // model as its only constructor argument; the as cast yields null for a result that is
            // not a widget.
            _upperLimitsView = _viewLocator.CreateView(_viewModel.UpperLimitsViewModel.GetType(), new object[]{_viewModel.UpperLimitsViewModel}) as Widget;

            if (_upperLimitsView != null)
            {
                // The 8-pixel margins on the inner sides of both columns add up to a 16-pixel gap
                // between the upper and lower views.
                _upperLimitsView.MarginRight = 8;
                _upperLimitsView.Hexpand = true;
                _disposables.Add(_upperLimitsView);
            }
            
            _bottomLimitsWidget = _viewLocator.CreateView(_viewModel.LowerLimitsViewModel.GetType(), new object[]{_viewModel.LowerLimitsViewModel}) as Widget;

            if (_bottomLimitsWidget != null)
            {
                _bottomLimitsWidget.MarginLeft = 8;
                _bottomLimitsWidget.Hexpand = true;
                _disposables.Add(_bottomLimitsWidget);
                    
            }
                
            // ColumnHomogeneous keeps both columns the same width; the heading spans both columns
            // (width 2) in row 0.
            var grid         = new Grid {Hexpand = true, Halign = Align.Fill, ColumnHomogeneous = true};
            _disposables.Add(grid);
            grid.Attach(_helpLabel, 0, 0, 2, 1);
            grid.Attach(_upperLimitsView, 0, 1, 1, 1);
            grid.Attach(_bottomLimitsWidget, 1, 1, 1, 1);
            PackStart(grid, true, true, 0);
            this.ShowAll();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }
            
            base.Dispose(disposing);
        }

        #region Fields

        private readonly CompositeDisposable _disposables = new();
        private          Widget              _bottomLimitsWidget;
        private          Label               _helpLabel;
        private          Widget              _upperLimitsView;

        #endregion
    }
}
