/*
 * Shows a side panel whose body is the view located for whichever view model is currently in the
 * panel model's Content. That view sits in a grid wrapped by a ThemedSlider. The constructor
 * builds the fixed-width frame and binds Visible to ShowPanel and Content changes to View, then
 * calls View once for the current content. Each View call removes and disposes the previous
 * content widgets before attaching the new one in the grid's single cell. This means at most one
 * content view exists at a time.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Cairo;
using Gdk;
using Gtk;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Awg;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;

namespace GarraRioViews
{
    internal sealed class AwgOptionsPanelView : FixedBox
    {
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private readonly AwgOptionsPanelViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private ThemedSlider slider;
        private Grid contentGrid;

        public AwgOptionsPanelView(AwgOptionsPanelViewModel viewModel)
            : base(true, false)
        {
            this.viewModel = viewModel;

            SetupUi();
            BindUi();
            View(this.viewModel.Content);
        }

        private void SetupUi()
        {
            Hexpand = false;
            Halign = Align.Start;
            Vexpand = true;
            Valign = Align.Fill;
            WidthRequest = 210;

            // NoShowAll stops a parent's ShowAll from revealing the panel, leaving visibility to
            // the ShowPanel binding. slider.ShowAll below still shows the inner widgets.
            NoShowAll = true;

            slider = new ThemedSlider(true,
                                         false,
                                         false)
                     {
                         Hexpand = true,
                         MarginBottom = 6
                     };
            disposables.Add(slider);
            // contentGrid holds at most one content view, in cell 0,0. Homogeneous rows and
            // columns make that view fill the grid.
            contentGrid = new Grid
                     {
                         ColumnHomogeneous = (true),
                         RowHomogeneous = true,
                         Halign = Align.Fill,
                         Hexpand = true,
                         Valign = Align.Fill,
                         Vexpand = true,
                         MarginLeft = (9),
                         MarginRight = (1),
                         MarginTop = 10,
                         MarginBottom = 10
                     };
            slider.AddWithViewport(contentGrid);

            Add(slider);
            slider.ShowAll();
        }

        private void BindUi()
        {
            disposables.Add(this.AttachPropertyUp(viewModel,
                                          () => Visible,
                                          () => viewModel.ShowPanel));
            disposables.Add(this.AttachMethodUp<ViewModelBase>(viewModel,
                                        () => viewModel.Content,
                                        View));
        }

        private void DestroyView()
        {
            // Each child is both removed and disposed, so a replaced content view is never reused.
            foreach (var widget in contentGrid.Children)
            {
                contentGrid.Remove(widget);
                widget.Dispose();
            }
        }

        private void View(ViewModelBase content)
        {
            // The old content is cleared first, so null content leaves the grid empty. A located
            // view that is not a Widget also leaves it empty.
            DestroyView();

            if (content == null)
            {
                return;
            }

            if (viewLocator.CreateView(viewModel.Content)
               is Widget contentView)
            {
                contentGrid.Attach(contentView,
                           0,
                           0,
                           1,
                           1);
            }

            // Visible is reapplied from ShowPanel after every rebuild.
            Visible = viewModel.ShowPanel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Content widgets are not stored in disposables, so they are removed and disposed
                // here first.
                DestroyView();

                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
