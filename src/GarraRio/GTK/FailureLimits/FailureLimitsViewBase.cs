/*
 * Edits one failure limit, upper or lower, as a three-row grid. The first row is a title localized
 * from the view model's LabelResourceId. The second is an Off/On button pair bound to OffCmd and
 * OnCmd. The third is a value entry with minus and plus buttons wired to DownCmd and UpCmd. A left
 * click on the entry area opens the calculator popup, and the minus/plus group is sensitive only
 * while ThresholdAvailable is true. Number formatting reads the model's decimal-place and
 * significant-figure settings through delegates.
 */
using System;
using System.Reactive.Disposables;
using Gdk;
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using GarraRioViews;
using Color = Velbebex.Common.Types.Drawing.Color;

namespace GarraRio.GTK.FailureLimits
{
    //VM is either upper or lower.
    public class FailureLimitsViewBase : Grid
    {
        public FailureLimitsViewBase(FailureLimitsViewModelBase vm)
        {
            _model = vm;
            // Created before CreateGui because the title is themed with it there; it is disposed
            // with the view.
            _themedCss = new ThemedCssProvider();
            _disposables.Add(_themedCss);
            CreateGui();
            AddBindings();

            // The view model is invalidated only after the widgets and bindings exist.
            _model.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The release handler is removed here directly, because it is not registered in
                // _disposables.
                _SrEventBox.ButtonReleaseEvent -= OnEnvelopeParameterButtonReleaseEvent;
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }


        private void AddBindings()
        {
            
            // Keeps the minus/plus group's Sensitive in step with the model's ThresholdAvailable.
            _disposables.Add(_plusMinusGroup.AttachPropertyUp(_model, ()=> _plusMinusGroup.Sensitive, ()=>_model.ThresholdAvailable));
        }

        #region Private methods

        private void CreateGui()
        {
            Hexpand = true;
            Halign = Align.Fill;
                
            _upDownTitleText = new Label {Halign = Align.Start, MarginTop = 15, MarginBottom = 5, Valign = Align.End};

            // The title key comes from the view model, so this one class shows whichever heading
            // the upper or lower view model supplies.
            _disposables.Add(_upDownTitleText.Localize(_model.LabelResourceId));
            _themedCss.ThemeWidget(_upDownTitleText);
            _disposables.Add(_upDownTitleText);

            _measurementLimitEnableDisable = new ButtonPanel<FailureLimitsViewModelBase>(_model)
                                             {
                                                 ColumnHomogeneous = true,
                                                 Halign       = Align.Fill,
                                                 HeightRequest = 22,
                                                 Hexpand      = true,
                                                 Valign       = Align.Start
                                             };
            _disposables.Add(_measurementLimitEnableDisable);

            // Each button runs its command and reads its selected state from the view model: IsOff
            // for this button and IsOn for the next.
            var offButton = _measurementLimitEnableDisable.CreateButton(_model.OffCmd, vm => vm.IsOff, "CommonTerms.Off", -1, true, false, -1, -1, false, true);
            offButton.HeightRequest = 22;
            _disposables.Add(offButton);
                
            var onButton = _measurementLimitEnableDisable.CreateButton(_model.OnCmd, vm => vm.IsOn, "CommonTerms.On", -1, false, true, -1, -1, false, true);
            onButton.HeightRequest = 22;
            _disposables.Add(onButton);

            // The entry shows CurrentValue within Range. The two formatters receive method groups
            // rather than numbers, so a change to the model's precision settings applies the next
            // time a value is formatted. Both formatters share the same localized fallback text.
            _calculatorEntry = new CalculatorEntry<FailureLimitsViewModelBase>(
                                                   _model,
                                                   vm => vm.CurrentValue,
                                                   vm => vm.Range,
                                                   NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(SignificantDecimalPlaces, _localizer.GetString("CommonTerms.--.--")),
                                                   NumberFormatSignificantFigures.CreateSignificantFigures(SignificantFigures, _localizer.GetString("CommonTerms.--.--")),
                                                   PositionType.Bottom,
                                                   true);
            _disposables.Add(_calculatorEntry);

            _SrEventBox = new EventBox
                           {
                               Halign       = Align.Fill,
                               Hexpand      = true,
                               Valign       = Align.Fill,
                               Vexpand      = true
                           };

            _SrEventBox.Add(_calculatorEntry);
            _SrEventBox.ButtonReleaseEvent += OnEnvelopeParameterButtonReleaseEvent;
            
            // The group is built around the event box that holds the entry, with DownCmd and UpCmd
            // for its two buttons; its sensitivity is bound in AddBindings.
            _plusMinusGroup = new PlusMinusGroup(_SrEventBox, _model.DownCmd, _model.UpCmd, 20, 11, false, true)
                              {
                                  HeightRequest = 22,
                                  Halign       = Align.Fill,
                                  Hexpand      = true,
                                  MarginTop    = 5
                              };
            _disposables.Add(_plusMinusGroup);

            Attach(_upDownTitleText, 0, 0, 1, 1);
            Attach(_measurementLimitEnableDisable, 0, 1, 1, 1);
            Attach(_plusMinusGroup, 0, 2, 1, 1);
            
            // A second provider themes the title with the medium font size class, and the entry
            // gets the same CSS class directly.
            ThemedCssProvider cssProvider = new ThemedCssProvider();
            _disposables.Add(cssProvider);
            cssProvider.ThemeWidget(_upDownTitleText, "velbebex_medium_font_size", false);
            _calculatorEntry.StyleContext.AddClass("velbebex_medium_font_size");
        }

        /// <summary>
        /// Only the primary button (1) opens the calculator popup; releases of other buttons are
        /// ignored.
        /// </summary>
        private void OnEnvelopeParameterButtonReleaseEvent(object o, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button != 1)
            {
                return;
            }
            _calculatorEntry.ShowPopup();
        }

        /// <summary>
        /// Read from the model on every call, so the formatter always uses the current setting.
        /// </summary>
        private int SignificantDecimalPlaces()
        {
            return _model.ThresholdDecimalPlaces;
        }

        private int SignificantFigures()
        {
            return _model.ThresholdSignificantFigures;
        }

        #endregion

        #region Fields

        private readonly CompositeDisposable          _disposables            = new();
        /// <summary>
        /// Resolved when the field initialises, before the constructor body runs, so it is ready
        /// when CreateGui builds the formatters.
        /// </summary>
        private readonly Localizer                    _localizer              = VelbebexIoC.Default.Resolve<Localizer>();
        private readonly FailureLimitsViewModelBase   _model;

        private          CalculatorEntry<FailureLimitsViewModelBase> _calculatorEntry;
        private          EventBox                    _SrEventBox;
        private          ButtonPanel<FailureLimitsViewModelBase> _measurementLimitEnableDisable;
        private          Label                       _upDownTitleText;
        private          PlusMinusGroup              _plusMinusGroup;
        private readonly ThemedCssProvider           _themedCss;

        #endregion
    }

    /// <summary>
    /// Gives LowerLimitsViewModel a view type of its own; all behaviour comes from the base class.
    /// </summary>
    public class LowerLimitsView : FailureLimitsViewBase
    {
        public LowerLimitsView(LowerLimitsViewModel vm) : base(vm)
        {
        }
    }

    /// <summary>
    /// Gives UpperLimitsViewModel a view type of its own; all behaviour comes from the base class.
    /// </summary>
    public class UpperLimitsView : FailureLimitsViewBase
    {
        public UpperLimitsView(UpperLimitsViewModel vm) : base(vm)
        {
        }
    }
}
