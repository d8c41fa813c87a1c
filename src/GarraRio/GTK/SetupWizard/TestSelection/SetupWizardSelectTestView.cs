/*
 * Builds the test-selection step of the setup wizard: a scrollable grid with an auto-complete test
 * chooser, a wrapped summary, a channel table, and timebase and sample-rate lines. The constructor
 * first lays out the widgets and then binds them to the view model. It calls Invalidate only after
 * all bindings exist, so any notifications it raises reach handlers that are already attached.
 * Channel settings views are rebuilt from scratch whenever the ChannelSettings collection changes
 * and are owned by _channelSubscribers, while everything else lives in _subscribers; both are
 * disposed with the widget. AreTestDetailsVisible decides whether the summary and parameter
 * section are shown.
 */
using System;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using Gtk;
using Pango;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SetupWizard.TestSelection;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Extensions;
using PSV = GarraRio.GTK.Views.SetupWizard;
using Velbebex;

namespace GarraRio.GTK.SetupWizard.TestSelection
{
    public class SetupWizardSelectTestView : Grid
    {
        private readonly CompositeDisposable _subscribers = new CompositeDisposable();

        private readonly SetupWizardSelectTestViewModel _viewModel;
        private Grid _labelGrid;
        private Label _reviewLabel;
        private Grid _parameterGrid;
        private Label _rangeLabel;
        private Label _probeVelbebexDescriptionLabel;
        private Label _selectTestLabel;
        private Label _summaryLabel;
        private Label _sampleIntervalLabel;
        /// <summary>
        /// Replaced by a fresh box each time ChannelSettings changes, and the new box is attached
        /// at row 6 of _labelGrid.
        /// </summary>
        private VBox _channelDetailBox;
        private Label _timeBaseHeaderLabel;

        /// <summary>
        /// Owns the current channel settings views; it is cleared, which disposes them, before each
        /// rebuild.
        /// </summary>
        private readonly CompositeDisposable _channelSubscribers = new CompositeDisposable();
        /// <summary>
        /// Shared margin and column spacing, in pixels.
        /// </summary>
        private readonly int _padding = 10;

        /// <summary>
        /// Resolved once at construction and used to create a view for each channel settings entry.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

        public SetupWizardSelectTestView(SetupWizardSelectTestViewModel vm)
        {
            _viewModel = vm;

            InitialiseComponents();
            InitialiseData();

            _viewModel.Invalidate();
        }

        void InitialiseComponents()
        {
            this.SetSizeRequest(600, 400);

            var scrollerWrapper = new ThemedSlider(true, false);
            _subscribers.Add(scrollerWrapper);
            _labelGrid = new Grid
            {
                Margin = _padding
            };
            _subscribers.Add(_labelGrid);
            // AddWithViewport lets the grid scroll inside the 600 by 400 size request.
            scrollerWrapper.AddWithViewport(_labelGrid);
            Attach(scrollerWrapper, 0, 0, 1, 1);

            _selectTestLabel = new Label("SelectTestMessage")
            {
                Halign = Align.Center,
                Margin = _padding
            };
            _subscribers.Add(_selectTestLabel);

            var autoCompleteListBoxView = new SelectTestAutoCompleteListBoxView(_viewModel.SelectTestAutoCompleteVm)
            {
                Halign = Align.Start,
                Valign = Align.Center,
                HeightRequest = 22,
                WidthRequest = 277,
                Hexpand = false,
                Vexpand = false
            };
            _subscribers.Add(autoCompleteListBoxView);

            var testsTitleLabel = new Label("SelectTest")
            {
                Halign = Align.Start,
                MarginRight = _padding
            };
            _subscribers.Add(testsTitleLabel);

            _summaryLabel = new Label("SummaryHeader")
            {
                Halign = Align.Start,
                MarginTop = _padding
            };
            _subscribers.Add(_summaryLabel);

            // Starts with the current Summary, which ReviewTextChangedHandler later replaces.
            // MaxWidthChars of 5 keeps the label's natural width small, so word wrapping follows
            // the width the grid gives it rather than the length of the text.
            _reviewLabel = new Label(_viewModel.Summary)
            {
                LineWrap = true,
                LineWrapMode = Pango.WrapMode.Word,
                MarginTop = _padding,
                MaxWidthChars = 5,
                Xalign = 0
            };
            _subscribers.Add(_reviewLabel);

            _probeVelbebexDescriptionLabel = new Label
            {
                Halign = Align.Start,
                MarginTop = _padding
            };
            _subscribers.Add(_probeVelbebexDescriptionLabel);

            _parameterGrid = new Grid
            {
                ColumnSpacing = (uint)_padding,
                MarginTop = _padding
            };
            _subscribers.Add(_parameterGrid);

            var channelLabel = new Label
            {
                Xalign = 0,
                WidthRequest = 60
            };
            _subscribers.Add(channelLabel);

            var rangeProbeLabel = new Label
            {
                Xalign = 0,
                WidthRequest = 120
            };
            _subscribers.Add(rangeProbeLabel);

            var additionalLabel = new Label
            {
                Halign = Align.Start,
                Hexpand = true
            };
            _subscribers.Add(additionalLabel);

            _channelDetailBox = new VBox
            {
                Homogeneous = false,
                Valign = Align.Center
            };
            _subscribers.Add(_channelDetailBox);

            _timeBaseHeaderLabel = new Label
            {
                Halign = Align.Start,
                MarginTop = _padding
            };
            _subscribers.Add(_timeBaseHeaderLabel);

            _sampleIntervalLabel = new Label
            {
                Halign = Align.Start,
                MarginTop = _padding
            };
            _subscribers.Add(_sampleIntervalLabel);

            // Each Localize result is disposable and goes into _subscribers, so it is released
            // with the widget.
            _subscribers.Add(channelLabel.Localize("Channel.ChannelSetupChannelHeader", false));
            _subscribers.Add(rangeProbeLabel.Localize("SetupWizard.Range", false));
            _subscribers.Add(additionalLabel.Localize("Channel.ChannelSetupProbeHeader", false));
            _subscribers.Add(testsTitleLabel.Localize("SetupWizard.Tests", false));
            _subscribers.Add(_summaryLabel.Localize("SetupWizard.Summary", false));
            _subscribers.Add(_probeVelbebexDescriptionLabel.Localize("SetupWizard.Dialog.SettingsMessage", false));
            _subscribers.Add(_selectTestLabel.Localize("SetupWizard.SelectTestMessage", false));

            // Header row of the channel table, with channel, range and probe columns.
            _parameterGrid.Attach(channelLabel, 0, 0, 1, 1);
            _parameterGrid.Attach(rangeProbeLabel, 1, 0, 1, 1);
            _parameterGrid.Attach(additionalLabel, 2, 0, 1, 1);

            // Rows of _labelGrid: 0 message, 1 test chooser, 2 summary header, 3 summary text, 4
            // description, 5 channel header row, 6 channel detail box (attached on collection
            // change), 7 timebase, 8 sample rate.
            _labelGrid.Attach(_selectTestLabel, 0, 0, 2, 1);
            _labelGrid.Attach(testsTitleLabel, 0, 1, 1, 1);
            _labelGrid.Attach(autoCompleteListBoxView, 1, 1, 1, 1);
            _labelGrid.Attach(_summaryLabel, 0, 2, 1, 1);
            _labelGrid.Attach(_reviewLabel, 0, 3, 2, 1);
            _labelGrid.Attach(_probeVelbebexDescriptionLabel, 0, 4, 2, 1);
            _labelGrid.Attach(_parameterGrid, 0, 5, 2, 1);
            _labelGrid.Attach(_timeBaseHeaderLabel, 0, 7, 2, 1);
            _labelGrid.Attach(_sampleIntervalLabel, 0, 8, 2, 1);
        }

        void InitialiseData()
        {
            // Summary changes go through ReviewTextChangedHandler, which localizes the new text
            // into _reviewLabel.
            _subscribers.Add(_viewModel.AttachMethodUp(vm => vm.Summary,
                ReviewTextChangedHandler));
            _subscribers.Add(_timeBaseHeaderLabel.Localize("SetupWizard.Timebase", _viewModel, () => _viewModel.Timebase));
            _subscribers.Add(_sampleIntervalLabel.Localize("SetupWizard.SampleRate", _viewModel, () => _viewModel.SampleRate));
            _subscribers.Add(_viewModel.AttachMethodUp(vm => vm.AreTestDetailsVisible,
                SetVisibilityOfCollatedText()));

            // Plain event subscription, removed by UninitialiseData when _subscribers is disposed.
            _viewModel.ChannelSettings.CollectionChanged += OnViewModelOnChannelSettingsChanged;

            _subscribers.Add(Disposable.Create(UninitialiseData));
        }

        /// <summary>
        /// Returns SetVisibility as the delegate that AttachMethodUp calls with
        /// AreTestDetailsVisible.
        /// </summary>
        Action<bool> SetVisibilityOfCollatedText()
        {
            return SetVisibility;
        }

        void OnViewModelOnChannelSettingsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removes the first child on each pass and reads Children again, because every Remove
            // changes the array.
            while (_channelDetailBox.Children.Length != 0)
            {
                _channelDetailBox.Remove(_channelDetailBox.Children[0]);
            }
            // Clear disposes each channel view from the previous build but leaves
            // _channelSubscribers usable for the new ones.
            _channelSubscribers.Clear();

            _channelDetailBox = new VBox
            {
                Homogeneous = false,
                Valign = Align.Center
            };

            foreach (var settings in _viewModel.ChannelSettings)
            {
                // Creates one SetupWizardChannelSettingsView per settings entry through the view
                // locator.
                var view = _viewLocator.CreateView<SetupWizardChannelSettingsViewModel>(settings) as PSV.SetupWizardChannelSettingsView;
                _channelDetailBox.PackStart(view, true, true, 5);
                _channelDetailBox.ShowAll();
                _channelSubscribers.Add(view);
            }

            // Row 6 sits between the channel header row and the timebase line.
            _labelGrid.Attach(_channelDetailBox, 0, 6, 2, 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscribers.Dispose();
                // Channel views are not in _subscribers, so they are disposed here separately.
                _channelSubscribers.Dispose();
            }

            base.Dispose(disposing);
        }

        void ReviewTextChangedHandler(string text)
        {
            // Summary text is passed to Localize as the key, so the review label shows its
            // localized form.
            _reviewLabel.Localize(text, false);
        }

        void UninitialiseData()
        {
            _viewModel.ChannelSettings.CollectionChanged -= OnViewModelOnChannelSettingsChanged;
        }

        void SetVisibility(bool showCollatedData)
        {
            // NoShowAll keeps the dialog's ShowAll from showing the hidden parts before a test is chosen.
            foreach (var widget in new Widget[] { _timeBaseHeaderLabel, _sampleIntervalLabel, _summaryLabel, _parameterGrid, _probeVelbebexDescriptionLabel })
            {
                // The loop covers the timebase, sample-rate, summary header, channel header grid
                // and description; the review label and the channel detail box are left unchanged.
                if (showCollatedData) widget.ShowAndEnableShowAll(); else widget.HideAndDisableShowAll();
            }
        }
    }
}
