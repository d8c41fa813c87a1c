/*
 * Shows the current sample interval and sample rate as a two-by-two grid, with localized captions
 * on the left and right-aligned values on the right. The values are not bound directly. Two view
 * model subscriptions call OnSampleIntervalChanged and OnSampleRateChanged, which format the view
 * model's current value with ToResourceString and look up the result in the IoC-resolved
 * Localizer. The constructor builds the grid, subscribes, and then calls Invalidate. Every caption
 * binding and subscription goes into _disposables for release in Dispose.
 */
using Gtk;
using System.Linq.Expressions;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Resources;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Timebase.Options;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using System.Reactive.Disposables;

namespace GarraRioViews
{
    /// <summary>
    /// Container class to display the current Timebase settings.
    /// </summary>

    sealed class TimebaseCurrentSettingsInfoView : Grid
    {
        private readonly TimebaseCurrentSettingsInfoViewModel _timebaseCurrentSettingsInfoVm;

        private Label _sampleIntervalLabel;
        private Label _sampleIntervalLabelValue;
        private Label _sampleRateLabel;
        private Label _sampleRateLabelValue;

        readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();
        readonly CompositeDisposable _disposables = new CompositeDisposable();

        public TimebaseCurrentSettingsInfoView(TimebaseCurrentSettingsInfoViewModel timebaseCurrentSettingsInfoVm)
        {
            _timebaseCurrentSettingsInfoVm = timebaseCurrentSettingsInfoVm;
            SetupChildViews();
            InitialiseBindings();

            _timebaseCurrentSettingsInfoVm.Invalidate();
        }   

        private void SetupChildViews()
        {
            // Columns size to their content. The value labels' Hexpand takes any spare width,
            // which pushes the values to the right edge.
            ColumnHomogeneous = false;
            Halign = Align.Fill;
            Hexpand = true;

            // Label
            _sampleIntervalLabel = new Label
            {
                Halign = Align.Fill,
                Xalign = 0,
                MarginTop = 0,
                HeightRequest = 15
            };

            _disposables.Add(_sampleIntervalLabel.Localize("PropertiesSheet.SampleIntervalLabel"));

            // This value label has no Localize binding, so its text comes only from
            // OnSampleIntervalChanged.
            _sampleIntervalLabelValue = new Label
            {
                Halign = Align.End,
                Hexpand = true,
                Justify = Justification.Right,
                Xalign = 1,
                MarginTop = 0,
                HeightRequest = 15
            };

            // Both row-1 labels use MarginTop 5, which keeps the caption and the value aligned
            // with each other.
            _sampleRateLabel = new Label
            {
                Halign = Align.Fill,
                Xalign = 0,
                MarginTop = 5,
                HeightRequest = 15
            };

            _disposables.Add(_sampleRateLabel.Localize("PropertiesSheet.SampleRateLabel"));

            _sampleRateLabelValue = new Label
            {
                Halign = Align.End,
                Hexpand = true,
                Justify = Justification.Right,
                Xalign = 1,
                MarginTop = 5,
                HeightRequest = 15
            };

            // Column 0 holds the captions and column 1 the values. Row 0 is the interval and row 1
            // is the rate.
            Attach(_sampleIntervalLabel, 0, 0, 1, 1);
            Attach(_sampleIntervalLabelValue, 1, 0, 1, 1);
            Attach(_sampleRateLabel, 0, 1, 1, 1);
            Attach(_sampleRateLabelValue, 1, 1, 1, 1);

            // One provider themes all four labels inside this block.
            using (var themeProvider = new ThemedCssProvider())
            {
                themeProvider.ThemeWidget(_sampleIntervalLabel);
                themeProvider.ThemeWidget(_sampleIntervalLabelValue);
                themeProvider.ThemeWidget(_sampleRateLabel);
                themeProvider.ThemeWidget(_sampleRateLabelValue);
            }
        }

        private void InitialiseBindings()
        {
            // Each handle is kept in _disposables, so both subscriptions are released with the
            // view.
            _disposables.Add(_timebaseCurrentSettingsInfoVm.AttachMethodUp(() => _timebaseCurrentSettingsInfoVm.SampleInterval, OnSampleIntervalChanged));
            _disposables.Add(_timebaseCurrentSettingsInfoVm.AttachMethodUp(() => _timebaseCurrentSettingsInfoVm.SampleRate, OnSampleRateChanged));
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(isDisposing);
        }

        void OnSampleIntervalChanged(EngineeringNumber eng)
        {
            // Reads SampleInterval from the view model, not from the eng argument, and formats it
            // with ToResourceString(6, false). The label then shows the Localizer's string for
            // that result.
            _sampleIntervalLabelValue.Text = _localizer.GetString(_timebaseCurrentSettingsInfoVm.SampleInterval.ToResourceString(6, false));
        }

        void OnSampleRateChanged(EngineeringNumber eng)
        {
            // Follows the same path as the interval handler, applied to SampleRate.
            _sampleRateLabelValue.Text = _localizer.GetString(_timebaseCurrentSettingsInfoVm.SampleRate.ToResourceString(6, false));
        }
    }
}
