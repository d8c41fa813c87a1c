/*
 * Builds the mask options panel: a three-column grid of child views, each created by the view
 * locator from a sub-view-model of the panel's view model, hosted in a ThemedSlider inside the
 * frame's content area. The constructor resolves the locator before AddViews, which needs it, then
 * sets up the localized title and a binding that copies the view model's ChannelName into the
 * frame's ContentText. Every widget and subscription goes into one CompositeDisposable, released
 * in Dispose. Invalidate runs last, once views and bindings exist.
 */
using Gtk;
using Velbebex;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Interfaces;
using GarraRio.GTK.Controls;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.OptionsPanel;
using GarraRio.GTK.Controls.Themed;

namespace GarraRioViews
{
    sealed class MaskOptionsPanelView : OptionsPanelViewBase<MaskOptionsPanelViewModel>
    {
        private readonly MaskOptionsPanelViewModel _viewModel;
        private readonly IViewLocator _viewLocator;
        /// <summary>
        /// Owns every child widget and binding created here, so one Dispose call releases them all.
        /// </summary>
        CompositeDisposable _disposables = new CompositeDisposable();

        public MaskOptionsPanelView(MaskOptionsPanelViewModel viewModel) : base(viewModel, false)
        {
            _viewModel = viewModel;

            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

            AddViews();
            SetTitle();

            _viewModel.Invalidate();
        }

        void AddViews()
        {
            // ColumnHomogeneous gives three equal-width columns, which the Attach calls below
            // divide between the child views.
            var grid = new Grid
            {
                MarginTop = 10,
                MarginLeft = 9,
                MarginRight = 1,
                Valign = Align.Start,
                Halign = Align.Fill,
                Hexpand = false,
                Vexpand = true,
                ColumnHomogeneous = true
            };
            _disposables.Add(grid);

            var maskEnabledView = _viewLocator.CreateView(_viewModel.MaskEnabledViewModel.GetType(), _viewModel.MaskEnabledViewModel) as Widget;
            if (maskEnabledView != null) maskEnabledView.MarginRight = 4;
            _disposables.Add(maskEnabledView);

            var maskRemoveView = _viewLocator.CreateView(_viewModel.MaskRemoveViewModel.GetType(), _viewModel.MaskRemoveViewModel) as Widget;
            if (maskRemoveView != null) maskRemoveView.MarginLeft = 4;
            _disposables.Add(maskRemoveView);

            // Unlike the other child views, this one gets an extra constructor argument passed on
            // through the locator.
            var chnSelectView = _viewLocator.CreateView(_viewModel.AppliedChannelViewModel.GetType(), _viewModel.AppliedChannelViewModel, 182) as Widget;
            _disposables.Add(chnSelectView);

            var maskNameView = _viewLocator.CreateView(_viewModel.MaskNameViewModel.GetType(), _viewModel.MaskNameViewModel) as Widget;
            _disposables.Add(maskNameView);

            var editorView = _viewLocator.CreateView(_viewModel.MaskEditorButtonViewModel.GetType(), _viewModel.MaskEditorButtonViewModel) as Widget;
            _disposables.Add(editorView);

            // Layout by row: 0 has the enable view across columns 0–1 and the remove view in
            // column 2; 1 has channel selection across all three; 2 has the name across two; 3 has
            // the editor button across all three.
            grid.Attach(maskEnabledView, 0, 0, 2, 1);
            grid.Attach(maskRemoveView, 2, 0, 1, 1);
            grid.Attach(chnSelectView, 0, 1, 3, 1);
            grid.Attach(maskNameView, 0, 2, 2, 1);
            grid.Attach(editorView, 0, 3, 3, 1);

            var themedSlider = new ThemedSlider(true, false, false, null, null)
            {
                Halign = Align.Start,
                Valign = Align.Fill,
                Hexpand = false,
                Vexpand = true,
                MarginBottom = 10,
                MarginRight = 1,
            };
            _disposables.Add(themedSlider);
            // The grid goes into the slider through a viewport, and the slider becomes the frame's
            // content.
            themedSlider.AddWithViewport(grid);

            SetContent(themedSlider);

            // Newly created GTK widgets start hidden, so ShowAll makes the whole new tree visible
            // at once.
            this.ShowAll();
        }

        private void SetTitle()
        {
            // The localized title is formatted with an empty argument, so any {0} placeholder in
            // it renders as nothing.
            _disposables.Add(this.Localize(() => Title, "Masks.OptionsPanel.Label", title => string.Format(title, "")));

            // The returned registration goes into _disposables, so ChannelName updates stop
            // reaching this view once it is disposed.
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.ChannelName, OnChannelNameChanged));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the composite releases the child widgets, the slider and both bindings
                // before the base frame tears down.
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        void OnChannelNameChanged(string result)
        {
            // Shows the channel name in the text box beside the frame's title label.
            ContentText = result;
        }
    }
}
