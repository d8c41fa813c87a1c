/*
 * Builds the timebase sampling settings panel as a vertical GTK box for one
 * TimebaseSampleConfigViewModel. It holds a sample-mode selector with context help, mode selectors
 * and numeric entry groups for the sample count and sample rate, and child views found through the
 * view locator. The constructor builds the widgets first, then localizes labels and subscribes to
 * three view model properties, then applies themed CSS, then calls Invalidate. Changes to
 * CurrentSampleMode, IsTargetNoSamples and IsTargetSampleRate all lead to UpdateVisiblity, which
 * decides which of the four target containers are shown. Widgets, subscriptions and the theme
 * provider go into one CompositeDisposable, which is disposed with the view.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.GarraRio.Services;
using Velbebex.ViewModels.Timebase;

namespace GarraRioViews
{
    /// <summary>
    /// The widget fields are assigned inside the Setup methods the constructor calls, so no code
    /// that reads them may run before SetupElements.
    /// </summary>
    internal sealed class TimebaseSampleConfigView : Box
    {
        private readonly IEventPublisher _eventBus;

        private readonly TimebaseSampleConfigViewModel _viewModel;

        /// <summary>
        /// Collects every disposable this view creates so that one Dispose call in Dispose(true)
        /// releases them together.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new();
        /// <summary>
        /// Resolved in a field initializer, so it is ready before the constructor body runs; the
        /// three child-view Setup methods create views through it from a view model's runtime type.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

        public TimebaseSampleConfigView(TimebaseSampleConfigViewModel viewModel)
        {
            _viewModel = viewModel;

            _eventBus = VelbebexIoC.Default.Resolve<IEventPublisher>();

            // Must come before SetupLabels and StyleWidgets, because both read widget fields that
            // only SetupElements assigns; calling them earlier would dereference nulls.
            SetupElements();
        
            SetupLabels();

            StyleWidgets();

            // Runs last, once the property subscriptions from SetupLabels exist, so any change
            // notifications it raises reach the visibility handlers.
            _viewModel.Invalidate();
        }

        /// <summary>
        /// Each Setup call appends to this box with Add, so this order is also the top-to-bottom
        /// order of the panel: sample mode header and selector, sample-count mode, sample-rate
        /// mode, sample-count value, sample-rate value, then the three located child views.
        /// </summary>
        private void SetupElements()
        {
            SetupBaseContainer();
            SetupSampleModeContainer();
            SetupMaxSamplesModeContainer();
            SetupSampleRateModeContainer();
            SetupMaxSamplesValueContainer();
            SetupSampleRateValueContainer();
            SetupStreamingTransitionContainer();
            SetupStreamingPreviousModeContainer();
            SetupCurrentSettingsContainer();
        }

        private void SetupBaseContainer()
        {
            // Uses the runtime type name, here "TimebaseSampleConfigView", as the widget name.
            Name = GetType().Name;
            Valign = Align.Start;
            MarginStart = 10;
            MarginTop = 10;
            MarginEnd = 10;
            MarginBottom = 0;
            Spacing = 5;
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Only the managed path (disposing true) releases the collected disposables; the GTK base
        /// disposal runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _compositeDisposable.Dispose();
            }
            
            base.Dispose(disposing);
        }

        private void StyleWidgets()
        {
            // CSS template whose {{...}} tokens are filled in by ThemeCssProvider, partly from the
            // substitution engine defined below, before the rules are applied.
            const string getXml = @"
.title_label_colour {
  color: {{MainWindowForegroundColor}};
  font-size: {{$mediumFont}};
}

.content_label_colour {
  color: {{UpDownGroupContainerEnabledForegroundColor}};
  font-size: {{$mediumFont}};
}

.content_label_colour:{{$disabled}} {
  color: {{UpDownGroupContainerDisabledForegroundColor}};
}

.up_down_border {
  border-color: {{MultiStateNormalBorderColor}};
  border-radius: {{$normalCornerRadius}};
  border-style: solid;
  border-width: 1px;
}
";
            
                        
            var variableSubstitutionEngine = new VariableSubstitutionEngine();
            // Gives the pseudo-class in ".content_label_colour:{{$disabled}}" a value per GTK
            // version: "insensitive" for the 3.18 entry and "disabled" for the entry with no
            // version. This matches GTK's rename of that state selector in 3.20.
            variableSubstitutionEngine.Define("disabled", new List<VariableMapping>
            {
                new(new GtkVersion(3, 18), "insensitive"),
                new(null, "disabled")
            });
                        
            var themeById = new ThemeCssProvider(getXml, variableSubstitutionEngine);
                        
            // Both plus/minus groups get the content colour and the bordered outline; these fields
            // must already be built, which is why StyleWidgets runs after SetupElements.
            themeById.ThemeWidget(_plusMinusGroupForMaxSamples, new List<string> { "content_label_colour", "up_down_border" }, false);
            themeById.ThemeWidget(_plusMinusGroupForSampleRate, new List<string> { "content_label_colour", "up_down_border" }, false);

            themeById.ThemeWidget(_sampleRateModeMultiStateListRow, new List<string> { "content_label_colour" }, false);
                        
            // The three title texts share the foreground colour and medium font of
            // title_label_colour.
            themeById.ThemeWidget(_sampleModeTextBox, new List<string> { "title_label_colour" }, false);
            themeById.ThemeWidget(_maxSamplesLabel, new List<string> { "title_label_colour" }, false);
            themeById.ThemeWidget(_sampleRateValueLabel, new List<string> { "title_label_colour" }, false);
                        
            // The provider is kept until the view is disposed, so the styling stays attached for
            // the view's lifetime.
            _compositeDisposable.Add(themeById);
        }

        private void SetupLabels()
        {
            // Each Localize call binds a resource key to the property picked by the lambda and
            // returns a disposable that ends the binding.
            _compositeDisposable.Add(_sampleModeTextBox.Localize(() => _sampleModeTextBox.ContentText,
                "CommonTerms.SampleMode"));

            _compositeDisposable.Add(_maxSamplesLabel.Localize(() => _maxSamplesLabel.Text,
                "CommonTerms.TimebaseMaxSamplesLabel"));

            _compositeDisposable.Add(_sampleRateValueLabel.Localize(() => _sampleRateValueLabel.ContentText,
                "CommonTerms.TimebaseFixedRateLabel"));

            // AttachMethodUp calls the given handler when the selected view model property
            // changes; the returned disposable detaches it.
            _compositeDisposable.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel,
                () => _viewModel.CurrentSampleMode,
                OnChangeOfSampleMode));

            _compositeDisposable.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.IsTargetNoSamples,
                OnChangeOfIsTargetNoSamples));

            _compositeDisposable.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel,
                () => _viewModel.IsTargetSampleRate,
                OnChangeOfIsTargetSampleRate));
        }

        /// <summary>
        /// Visibility depends on several flags at once, so each handler ignores the new value and
        /// re-evaluates everything through UpdateVisiblity.
        /// </summary>
        private void OnChangeOfSampleMode(string newSampleMode)
        {
            UpdateVisiblity();
        }

        private void OnChangeOfIsTargetNoSamples(bool newIsTargetNoSamples)
        {
            UpdateVisiblity();
        }

        private void OnChangeOfIsTargetSampleRate(bool newIsTargetSampleRate)
        {
            UpdateVisiblity();
        }

        /// <summary>
        /// Hides first so every call starts from a hidden widget. NoShowAll is set to the opposite
        /// of show, so a later ShowAll on an ancestor cannot reveal a widget hidden here, while
        /// ShowAll on a shown widget reveals its children too.
        /// </summary>
        private void ShowHide(Gtk.Widget widget, bool show)
        {
            widget.Hide();

            widget.NoShowAll = !show;

            if (show)
            {
                widget.ShowAll();
            }
            else
            {
                widget.Hide();
            }
        }

        /// <summary>
        /// Hides all four target containers, then shows only those the flags allow. With
        /// IsTargetModeSupported true and IsTargetSampleRate true, both sample-rate containers
        /// appear. With IsTargetModeSupported false and IsTargetNoSamples true, only the
        /// sample-count value container appears. With both targets true and support on, all four
        /// appear.
        /// </summary>
        private void UpdateVisiblity()
        {
            ShowHide(_sampleRateModeContainer, false);
            ShowHide(_maxSamplesModeContainer, false);

            ShowHide(_sampleRateValueContainer, false);
            ShowHide(_maxSamplesValueContainer, false);

            if (_viewModel.IsTargetModeSupported && _viewModel.IsTargetSampleRate)
            {
                ShowHide(_sampleRateModeContainer, true);
            }

            if (_viewModel.IsTargetModeSupported && _viewModel.IsTargetNoSamples)
            {
                ShowHide(_maxSamplesModeContainer, true);
            }

            if (_viewModel.IsTargetNoSamples)
            {
                ShowHide(_maxSamplesValueContainer, true);
            }

            if (_viewModel.IsTargetSampleRate)
            {
                ShowHide(_sampleRateValueContainer, true);
            }
        }

        /// <summary>
        /// Only a release of mouse button 1 opens the calculator popup; releases of other buttons
        /// are ignored.
        /// </summary>
        private void ClickedMax(object sender, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button != 1) return;

            _calculatorEntryForMaxNumberOfSamples.ShowPopup();
        }

        private void ClickedSampleRate(object sender, ButtonReleaseEventArgs args)
        {
            if (args.Event.Button != 1) return;

            _calculatorEntryForSampleRate.ShowPopup();
        }

        /// <summary>
        /// Puts the sample-count calculator entry inside a box, wraps that box in an event box so
        /// clicks can open the popup, and hands the event box to a PlusMinusGroup wired to the
        /// decrease and increase commands. The label and the group are stacked in a container that
        /// is appended to this view.
        /// </summary>
        private void SetupMaxSamplesValueContainer()
        {
            const int plusMinusHeightPixels = 22;

            const int plusMinusWidth = 126;

            var _wrappingBoxForCalculatorEntry = new Box(Orientation.Vertical, 0)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill,
                MarginStart = 0,
                Orientation = Orientation.Vertical
            };

            _wrappingBoxForCalculatorEntry.Name = "groupVbox";

            // The value and range lambdas ignore their parameter and read _viewModel directly;
            // that is the same instance passed as the first argument.
            _calculatorEntryForMaxNumberOfSamples = new CalculatorEntry<TimebaseSampleConfigViewModel>(
                _viewModel,
                vm => _viewModel.TargetNoSamples,
                vm => _viewModel.MaxNumberOfSamplesRange);

            _compositeDisposable.Add(_calculatorEntryForMaxNumberOfSamples);
        
            _wrappingBoxForCalculatorEntry.PackStart(_calculatorEntryForMaxNumberOfSamples, true, true, 0);
            _compositeDisposable.Add(_calculatorEntryForMaxNumberOfSamples);

            _compositeDisposable.Add(_wrappingBoxForCalculatorEntry);
        
            // A GTK Box has no window of its own to receive button events, so the EventBox around
            // it is what delivers ButtonReleaseEvent for the entry area.
            _eventElementForDescreasingAndIncreasing = new EventBox
            {
                _wrappingBoxForCalculatorEntry
            };
        
            _compositeDisposable.Add(_eventElementForDescreasingAndIncreasing);

            // The add and remove lambdas attach the handler on Subscribe and detach it when the
            // subscription is disposed.
            var buttonPressObservable = Observable.FromEventPattern<ButtonReleaseEventHandler, ButtonReleaseEventArgs>(
                handler => _eventElementForDescreasingAndIncreasing.ButtonReleaseEvent += handler,
                handler => _eventElementForDescreasingAndIncreasing.ButtonReleaseEvent  -= handler);

            _compositeDisposable.Add(buttonPressObservable.Subscribe(args => ClickedMax(args.Sender, args.EventArgs)));
        
            // The wrapped entry becomes the centre of the plus/minus group, with the decrease and
            // increase commands bound to its two sides.
            _plusMinusGroupForMaxSamples = new PlusMinusGroup(
                _eventElementForDescreasingAndIncreasing,
                _viewModel.DecreaseMaxNumberOfSampleCommand,
                _viewModel.IncreaseMaxNumberOfSampleCommand,
                20,
                11,
                false)
            {
                Halign = Align.Start,
                HeightRequest = plusMinusHeightPixels,
                WidthRequest = plusMinusWidth
            };
        
            _compositeDisposable.Add(_plusMinusGroupForMaxSamples);

            _maxSamplesValueContainer
                = new Box(Orientation.Vertical, 0)
                {
                    Valign = Align.Start,
                    Halign = Align.Start,
                    Name = "_maxSamplesValueContainer",
                    MarginTop = 8,
                    MarginStart = 0
                };

            // Label text is set later by SetupLabels through localization.
            _maxSamplesLabel = new Label
            {
                Halign = Align.Start
            };
        
            _maxSamplesValueContainer.Add(_maxSamplesLabel);
        
            _compositeDisposable.Add(_maxSamplesLabel);
       
            // Packs the plus/minus group below the label with 5 pixels of padding, letting it
            // expand and fill.
            _maxSamplesValueContainer.PackStart(_plusMinusGroupForMaxSamples, true, true, 5);

            Add(_maxSamplesValueContainer);
        }

        /// <summary>
        /// Builds the same structure as the sample-count group, but for SampleRate and
        /// SampleRateRange, with a fixed-size text box as its title.
        /// </summary>
        private void SetupSampleRateValueContainer()
        {
            const int plusMinusHeightPixels = 22;

            const int plusMinusWidth = 127;

            var _wrappingBoxForCalculatorEntry = new Box(Orientation.Vertical, 0)
            {
                Halign = Align.Fill,
                Hexpand = true,
                Valign = Align.Fill
            };

            _compositeDisposable.Add(_wrappingBoxForCalculatorEntry);

            _calculatorEntryForSampleRate = new CalculatorEntry<TimebaseSampleConfigViewModel>(
                _viewModel,
                vm => _viewModel.SampleRate, 
                vm => _viewModel.SampleRateRange);

            _compositeDisposable.Add(_calculatorEntryForSampleRate);
        
            _wrappingBoxForCalculatorEntry.PackStart(_calculatorEntryForSampleRate, true, true, 0);
        
            _compositeDisposable.Add(_calculatorEntryForSampleRate);

            _plusMinusGroupEventBoxForSampleRate = new EventBox
            {
                _wrappingBoxForCalculatorEntry
            };
        
            _compositeDisposable.Add(_plusMinusGroupEventBoxForSampleRate);

            var buttonPressObservable = Observable.FromEventPattern<ButtonReleaseEventHandler, ButtonReleaseEventArgs>(
                handler => _plusMinusGroupEventBoxForSampleRate.ButtonReleaseEvent += handler,
                handler => _plusMinusGroupEventBoxForSampleRate.ButtonReleaseEvent  -= handler);

            _compositeDisposable.Add(buttonPressObservable.Subscribe(args => ClickedSampleRate(args.Sender, args.EventArgs)));
        
            _plusMinusGroupForSampleRate = new PlusMinusGroup(
                _plusMinusGroupEventBoxForSampleRate,
                _viewModel.DecreaseSampleRateCommand,
                _viewModel.IncreaseSampleRateCommand,
                20,
                11,
                false)
            {
                Halign = Align.Start,
                HeightRequest = plusMinusHeightPixels,
                WidthRequest = plusMinusWidth
            };
        
            _compositeDisposable.Add(_plusMinusGroupForSampleRate);
        
            _sampleRateValueContainer = new Box(Orientation.Vertical, 0)
            {
                Halign = Align.Start,
                Name = "_sampleRateValueContainer",
                MarginTop = 8
            };

            // Setting the minimum and maximum font size to the same medium size keeps the text at
            // one size; text wider than 190 pixels is cropped, not ellipsized.
            _sampleRateValueLabel = new FixedSizedTextBox
            {
                Halign = Align.Start,
                Hexpand = false,
                Valign = Align.Fill,
                Vexpand = false,
                MaxWidth = 190,
                MinFontSize = FontSizeVariables.MediumFontSize,
                MaxFontSize = FontSizeVariables.MediumFontSize,
                Ellipsize = Pango.EllipsizeMode.None,
                CropText = true
            };
        
            _compositeDisposable.Add(_sampleRateValueLabel);

            _sampleRateValueContainer.Add(_sampleRateValueLabel);
        
            _sampleRateValueContainer.PackStart(_plusMinusGroupForSampleRate, true, true, 5);

            // NoShowAll is set before Add, so a ShowAll on an ancestor leaves this container
            // hidden until UpdateVisiblity decides.
            _sampleRateValueContainer.NoShowAll = true;
            Add(_sampleRateValueContainer);



            _compositeDisposable.Add(_sampleRateValueContainer);
        }

        private void SetupSampleRateModeContainer()
        {
            _sampleRateModeContainer = new Box(Orientation.Vertical, 0)
            {
                MarginTop = 8,
                Halign = Align.Fill,
                Name = "_sampleRateModeContainer",
                MarginStart = 0
            };
         
            // A horizontal selector bound to CurrentTargetSampleRateMode, whose states come from
            // TargetSampleRateModeList; "Timebase.SampleRate.{0}" is passed as the resource key
            // format for the states.
            _sampleRateModeMultiStateListRow = new MultiStateListRow<TimebaseSampleConfigViewModel>(
                _viewModel,
                vm => vm.CurrentTargetSampleRateMode,
                vm => vm.TargetSampleRateModeList,
                "Timebase.SampleRate.{0}",
                getButtonTextFunction: null,
                MultiStateListOrientation.Horizontal,
                buttonCreateAction: null)
            {
                Halign = Align.Start,
                Hexpand = false,
                Valign = Align.Center,
                RowHeight = 22,
                WidthRequest = 190,
                MarginStart = 0
            };

            _sampleRateModeMultiStateListRow.WidthRequest = 190;

            _compositeDisposable.Add(_sampleRateModeMultiStateListRow);
            _sampleRateModeContainer.Add(_sampleRateModeMultiStateListRow);


            Add(_sampleRateModeContainer);
        }

        /// <summary>
        /// Holds the selector for CurrentTargetNoSampleMode; this container's visibility is driven
        /// by IsTargetModeSupported and IsTargetNoSamples in UpdateVisiblity.
        /// </summary>
        private void SetupMaxSamplesModeContainer()
        {
            _maxSamplesModeContainer = new Box(Orientation.Vertical, 0)
            {
                MarginTop = 8,
                Halign = Align.Fill,
                Name = "_maxSamplesValueContainer"
            };

            var maxSamplesModeMultiStateListRow = new MultiStateListRow<TimebaseSampleConfigViewModel>(
                _viewModel,
                vm => vm.CurrentTargetNoSampleMode,
                vm => vm.TargetNoSampleModeList,
                "Timebase.NoSample.{0}",
                getButtonTextFunction: null,
                MultiStateListOrientation.Horizontal,
                buttonCreateAction: null)
            {
                Halign = Align.Start,
                Hexpand = false,
                Valign = Align.Center,
                RowHeight = 22,
                WidthRequest = 190
            };

            _compositeDisposable.Add(maxSamplesModeMultiStateListRow);
            _maxSamplesModeContainer.Add(maxSamplesModeMultiStateListRow);

            Add(_maxSamplesModeContainer);
        }

        private void SetupSampleModeContainer()
        {
            // Title for the sample mode row, kept at one medium font size and cropped to 160
            // pixels.
            _sampleModeTextBox = new FixedSizedTextBox
            {
                Halign = Align.Start,
                Hexpand = false,
                Valign = Align.Fill,
                Vexpand = false,
                MaxWidth = 160,
                MinFontSize = FontSizeVariables.MediumFontSize,
                MaxFontSize = FontSizeVariables.MediumFontSize,
                Ellipsize = Pango.EllipsizeMode.None,
                CropText = true
            };

            _compositeDisposable.Add(_sampleModeTextBox);

            // Context help button with an icon resource; its message is set right away from the
            // view model's SampleModeToolTipId.
            _contextHelp = new ContextHelpButton(null,
                "IconsImages.General_InfoButton_alpha_40x40")
            {
            };

            _compositeDisposable.Add(_contextHelp);
            _contextHelp.UpdateMessageLabel(_viewModel.SampleModeToolTipId);

            // Horizontal header row with the title first and the help button after it, separated
            // by 8 pixels of padding; neither child expands.
            var sampleModeContainer = new Box(Orientation.Horizontal, 0);
            sampleModeContainer.PackStart(_sampleModeTextBox, false, false, 0);
            sampleModeContainer.PackStart(_contextHelp, false, false, 8);
            Add(sampleModeContainer);

            // Selector bound to CurrentSampleMode and SampleModeList. A change here raises
            // CurrentSampleMode, which leads to UpdateVisiblity.
            var sampleModeMultiStateListRow = new MultiStateChannelRow<TimebaseSampleConfigViewModel>(
                _viewModel,
                viewModel => viewModel.CurrentSampleMode,
                viewModel => viewModel.SampleModeList,
                "CommonTerms.{0}",
                getButtonTextFunction: null,
                MultiStateListOrientation.Horizontal,
                buttonCreateAction: null,
                automaticallyFill: true,
                widthInChildren: 999,
                false)
            {
                Halign = Align.Start,
                RowHeight = 22,
                WidthRequest = 190
            };

            Add(sampleModeMultiStateListRow);
        }

        /// <summary>
        /// Requires TimebaseStreamingTransitionVM to be non-null, since GetType is called on it
        /// directly. If the locator returns something that is not a Widget, nothing is added.
        /// </summary>
        private void SetupStreamingTransitionContainer()
        {
            var streamingTransitionViewModel = _viewModel.TimebaseStreamingTransitionVM;

            if (_viewLocator.CreateView(streamingTransitionViewModel.GetType(), new object[] { streamingTransitionViewModel }) is not Widget view)
            {
                return;
            }

            view.Halign = Align.Start;

            _compositeDisposable.Add(view);

            Add(view);
        }

        private void SetupStreamingPreviousModeContainer()
        {
            // This child view is optional: a null view model or a non-widget result from the
            // locator leaves the panel without it.
            var previousModeViewModel = _viewModel.TimebaseStreamingPreviousBufferModeVM;

            if (previousModeViewModel == null)
            {
                return;
            }

            if (_viewLocator.CreateView(previousModeViewModel.GetType(), new object[] { previousModeViewModel }) is not Widget view)
            {
                return;
            }

            _compositeDisposable.Add(view);

            Add(view);
        }
        
        /// <summary>
        /// Adds the current-settings view last, with a 15 pixel top margin and a 10 pixel end
        /// margin. It is skipped when the view model is null or the locator gives no Widget, and
        /// the field then stays null.
        /// </summary>
        private void SetupCurrentSettingsContainer()
        {
            var timebaseCurrentSettingsInfoVmViewModel = _viewModel.TimebaseCurrentSettingsInfoVm;

            if (timebaseCurrentSettingsInfoVmViewModel == null)
            {
                return;
            }

            _currentSettingContainer = _viewLocator.CreateView(timebaseCurrentSettingsInfoVmViewModel.GetType(), new object[] { timebaseCurrentSettingsInfoVmViewModel }) as Widget;

            if (_currentSettingContainer == null)
            {
                return;
            }

            _currentSettingContainer.MarginTop = 15;
            _currentSettingContainer.MarginEnd = 10;

            _compositeDisposable.Add(_currentSettingContainer);

            Add(_currentSettingContainer);
        }

        /// <summary>
        /// Widget fields assigned during SetupElements; StyleWidgets, UpdateVisiblity and the click
        /// handlers assume they are set.
        /// </summary>
        private Box _maxSamplesModeContainer;
        private Box _sampleRateModeContainer;

        private FixedSizedTextBox _sampleModeTextBox;

        private Label _maxSamplesLabel;
        private FixedSizedTextBox _sampleRateValueLabel;
        private ContextHelpButton _contextHelp;
        private EventBox _eventElementForDescreasingAndIncreasing;

        private Box _maxSamplesValueContainer;
        private Box _sampleRateValueContainer;

        private PlusMinusGroup _plusMinusGroupForMaxSamples;
        private EventBox _plusMinusGroupEventBoxForSampleRate;
        private PlusMinusGroup _plusMinusGroupForSampleRate;
        private CalculatorEntry<TimebaseSampleConfigViewModel> _calculatorEntryForMaxNumberOfSamples;
        private CalculatorEntry<TimebaseSampleConfigViewModel> _calculatorEntryForSampleRate;
        /// <summary>
        /// Kept as a field because StyleWidgets themes it; the sample-count mode selector stays a
        /// local variable in its Setup method.
        /// </summary>
        private MultiStateListRow<TimebaseSampleConfigViewModel> _sampleRateModeMultiStateListRow;
        private Widget _currentSettingContainer;
    }
}
