/*
 * Displays a localized "Trigger timestamp" label with a context-help button, above an Off/On
 * button pair bound to the view model's commands. The whole grid is shown or hidden according to
 * IsVisible. The constructor builds the layout (which also applies the label's theme), binds the
 * label text and the visibility, and then calls Invalidate. Every subscription and child resource
 * goes into one CompositeDisposable, which is released in Dispose.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Common;
using Velbebex.ViewModels.WaveformNavigator;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace GarraRio.GTK.WaveformNavigator
{
    public class TriggerTimestampVisibilityView : Grid
    {
        private readonly CompositeDisposable _compositeDisposable = new();
        private readonly TriggerTimestampVisibilityViewModel _viewModel;
        private Label _label;
        private ButtonPanel<TriggerTimestampVisibilityViewModel> _buttonGroup;
        private ContextHelpButton _toolTipHyperlink;

        public TriggerTimestampVisibilityView(TriggerTimestampVisibilityViewModel vm)
        {
            _viewModel = vm;

            InitializeLayout();
            InitializeBindings();

            _viewModel.Invalidate();
        }

        private void InitializeLayout()
        {
            Hexpand = true;
            Halign = Align.Fill;
            MarginTop = 15;

            // With homogeneous columns, the three columns spanned by the label row have equal
            // widths.
            ColumnHomogeneous = true;

            _label = new Label()
            {
                Halign = Align.Start,
                Hexpand = true,
                Valign = Align.End,
                HeightRequest = 15
            };

            _buttonGroup = new ButtonPanel<TriggerTimestampVisibilityViewModel>(_viewModel)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Start,
                HeightRequest = 22,
                MarginTop = 5,
                ColumnHomogeneous = true
            };
            _compositeDisposable.Add(_buttonGroup);

            // The selector passed to each button reads the view model flag for that state. The
            // HeightRequest of the returned button is set to 22, matching the panel.
            _buttonGroup.CreateButton(_viewModel.OffCommand,
                vm => vm.IsTriggerTimestampOff,
                "CommonTerms.Off", -1, true, false, -1, -1, false, true).HeightRequest = 22;

            _buttonGroup.CreateButton(_viewModel.OnCommand,
                vm => vm.IsTriggerTimestampOn,
                "CommonTerms.On", -1, false, true, -1, -1, false, true).HeightRequest = 22;

            _toolTipHyperlink = new ContextHelpButton(
                "ContextHelp.WaveformBuffer_TriggerTimestamp",
                "IconsImages.General_InfoButton_alpha_40x40",
                _viewModel.ToolTipHyperlinkId)
            {
                MarginStart = 8
            };
            _compositeDisposable.Add(_toolTipHyperlink);

            var labelLayout = new Grid()
            {
                Halign = Align.Start
            };

            labelLayout.Attach(_label, 0, 0, 1, 1);
            labelLayout.Attach(_toolTipHyperlink, 1, 0, 1, 1);
            
            // The label row spans all three columns, while the buttons span only the first two, so
            // the pair fills two thirds of the width.
            Attach(labelLayout, 0, 0, 3, 1);
            Attach(_buttonGroup, 0, 1, 2, 1);
            
            // Called here rather than from the constructor because it needs _label to exist
            // already.
            InitializeTheming();
        }

        private void InitializeTheming()
        {
            var styleManager = new ThemedCssProvider();
            _compositeDisposable.Add(styleManager);

            styleManager.ThemeWidget(_label, "velbebex_medium_font_size");
        }

        private void OnVisibilityChange(bool value)
        {
            // The grid is shown or hidden through the extension helpers rather than plain Show and
            // Hide.
            if (value)
            {
                this.ShowAndEnableShowAll();
                return;
            }

            this.HideAndDisableShowAll();
        }

        private void InitializeBindings()
        {
            // The label text is applied through a localization subscription, which is kept so that
            // it is disposed with the view.
            _compositeDisposable.Add(_label.Localize("CommonTerms.TriggerTimestamp"));

            _compositeDisposable.Add(_viewModel.AttachMethodUp(() =>
                _viewModel.IsVisible, OnVisibilityChange));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // No event handlers are attached directly here, so disposing the composite
                // releases every subscription and child resource.
                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
