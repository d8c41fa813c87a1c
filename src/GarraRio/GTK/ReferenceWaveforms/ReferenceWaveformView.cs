/*
 * Builds a vertical panel in which a themed slider wraps a vertical box, and places views for the
 * add and manage sub-view-models into that box in that order. Those views come from the view
 * locator resolved from the IoC container. Every widget created here is tracked in one disposable
 * group that Dispose releases. SetupContentArea must run before the two section methods, because
 * they add into the box it creates.
 */
using System.Reactive.Disposables;
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ReferenceWaveforms;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using IoC = Velbebex.MVVM.IoC.VelbebexIoC;

namespace GarraRio.GTK.ReferenceWaveforms
{
    public class ReferenceWaveformView : VBox
    {
        private readonly ReferenceWaveformViewModel _viewModel;
        private readonly CompositeDisposable _disposables;
        /// <summary>
        /// Resolved while the field is initialized, before the constructor body runs, so the view
        /// locator is already available to the section methods.
        /// </summary>
        private readonly IViewLocator _viewLocator = IoC.Default.Resolve<IViewLocator>(IoC.DefaultInstanceName);
        private ThemedSlider _content;
        private Box _manageOptions;

        public ReferenceWaveformView(ReferenceWaveformViewModel viewModel)
        {
            _viewModel = viewModel;
            _disposables = new CompositeDisposable();
            SetupComponent();
            _viewModel.Invalidate();
        }

        private void SetupComponent()
        {
            SetupLayout();
            SetupContentArea();
            SetupAddSection();
            SetupManageSection();
        }

        private void SetupLayout()
        {
            Homogeneous = true;
            Valign = Align.Fill;
        }     

        private void SetupAddSection()
        {
            // If the locator returns something that is not a Widget, the add section is left out
            // without any error.
            if (!(_viewLocator.CreateView(_viewModel.AddSectionViewModel.GetType(),new object[]{ _viewModel.AddSectionViewModel}) is Widget addView))
                return;
            _disposables.Add(addView);
            _manageOptions.Add(addView);
        }

        private void SetupManageSection()
        {
            // Called after SetupAddSection, so the manage view sits below the add view in the box.
            if (!(_viewLocator.CreateView(_viewModel.ManageSectionViewModel.GetType(),new object[]{_viewModel.ManageSectionViewModel}) is Widget manageView))
                return;
            _disposables.Add(manageView);
            _manageOptions.Add(manageView);
        }
        private void SetupContentArea()
        {
            _content = new ThemedSlider(true, false, false)
            {
                Vexpand = true, Hexpand = true, Valign = Align.Fill, Halign = Align.Fill,MarginBottom = 5
            };
            _disposables.Add(_content);
            _manageOptions = new Box(Orientation.Vertical, 0) {Valign = Align.Fill,Vexpand = true};
            _content.Add(_manageOptions);
            Add(_content);
        }

        protected override void Dispose(bool disposing)
        {
            // The tracked children are released only on explicit disposal; the finalizer path
            // skips them.
            if (disposing) _disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
