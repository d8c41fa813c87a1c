/*
 * Shows a setup-wizard lightbox with one row per channel item, a summary of sample rate and
 * timebase, and Apply and Cancel buttons. The constructor builds the widgets first, then attaches
 * view-model subscriptions, then calls Invalidate. Changes to the channel collection rebuild all
 * rows, and property changes relocalize the summary labels, fill or clear the column headings, or
 * toggle Apply. The dialog's height is computed from the channel count, and its width is fixed at
 * 700. Widgets, bindings and event unhooks are collected in disposables; channel rows are also
 * tracked in channelViewDisposables so that a rebuild can release them.
 */
using System;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using Gdk;
using GLib;
using Gtk;
using Pango;
using Velbebex.Common.Types.Engineering;
using GarraRio.GTK.Controls;
using GarraRio.GTK.DialogService;
using GarraRio.GTK.Helpers.Converters;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.SetupWizard;

namespace GarraRioViews
{
    internal sealed class SetupWizardDialog : LightBoxView
    {
        private readonly SetupWizardViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Holds the current channel row views so RebuildChannelRows can dispose them with Clear
        /// before creating new ones.
        /// </summary>
        private readonly CompositeDisposable channelViewDisposables = new CompositeDisposable();
        /// <summary>
        /// Vertical gap allowed per channel row in CalculateHeight.
        /// </summary>
        private readonly int rowSpacing = 5;
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
        private FixedButton applyButton;
        private FixedButton cancelButton;
        private HBox headerRow;
        private VBox channelList;
        private Label timebaseLabel;
        private Label sampleRateLabel;
        private Label timebaseValueLabel;
        private Label sampleRateValueLabel;
        private Label minHeading;
        private Label maxHeading;
        private Label couplingHeading;
        private Label probeHeading;

        /// <summary>
        /// If the model is not a SetupWizardViewModel, construction stops after the base call. No
        /// layout or bindings are made, and the dialog stays empty.
        /// </summary>
        public SetupWizardDialog(ViewModelBase model)
            : base(model as ILightboxViewModel)
        {
            this.viewModel = model as SetupWizardViewModel;
            if (this.viewModel == null)
                return;
            this.BuildLayout();
            // Bindings are attached only after BuildLayout, because their handlers write to labels
            // and buttons that must already exist.
            this.AttachBindings();
            (this.viewModel as ViewModelBase)?.Invalidate();
        }

        private void BuildLayout()
        {
            this.Hexpand = true;
            // Title is localized from a resource key supplied by the view model, not a fixed key.
            this.disposables.Add(this.Title.Localize(this.viewModel.TitleResourceString));
            this.CreateInformationLabel();
            this.CreateChannelTable();
            this.CreateSummary();
            this.CreateButtons();
            // Width 700 matches the preferred-width overrides. Height uses the channel count at
            // build time; the overrides recompute it later.
            this.SetSizeRequest(700, this.CalculateHeight());
            this.ShowAll();
        }

        private void AttachBindings()
        {
            // Each add or remove on ChannelItems triggers a full rebuild of the row list; the
            // matching unhook is stored just below.
            this.viewModel.ChannelItems.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnChannelItemsChanged);
            this.disposables.Add(Disposable.Create(() => this.viewModel.ChannelItems.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnChannelItemsChanged)));
            this.disposables.Add(this.viewModel.AttachMethodUp<SetupWizardViewModel, EngineeringNumber>((System.Linq.Expressions.Expression<Func<EngineeringNumber>>)(() => this.viewModel.SampleRate), new Action<EngineeringNumber>(this.OnSampleRateChanged)));
            this.disposables.Add(this.viewModel.AttachMethodUp<SetupWizardViewModel, EngineeringNumber>((System.Linq.Expressions.Expression<Func<EngineeringNumber>>)(() => this.viewModel.Timebase), new Action<EngineeringNumber>(this.OnTimebaseChanged)));
            this.disposables.Add(this.viewModel.AttachMethodUp<SetupWizardViewModel, bool>((System.Linq.Expressions.Expression<Func<bool>>)(() => this.viewModel.IsAnyPresetVisible), new Action<bool>(this.OnPresetVisibilityChanged)));
            this.disposables.Add(this.viewModel.AttachMethodUp<SetupWizardViewModel, bool>((System.Linq.Expressions.Expression<Func<bool>>)(() => this.viewModel.ApplyEnabled), new Action<bool>(this.OnApplyEnabledChanged)));
        }

        /// <summary>
        /// Headings get localized text only when some preset is visible. Otherwise they are
        /// emptied, but keep their width requests so the header columns stay aligned.
        /// </summary>
        private void OnPresetVisibilityChanged(bool isVisible)
        {
            if (isVisible)
            {
                this.disposables.Add(this.minHeading.Localize("SetupWizard.MinTableHeading"));
                this.disposables.Add(this.maxHeading.Localize("SetupWizard.MaxTableHeading"));
                this.disposables.Add(this.couplingHeading.Localize("SetupWizard.CouplingTableHeading"));
                this.disposables.Add(this.probeHeading.Localize("SetupWizard.ProbeTableHeading"));
            }
            else
            {
                this.minHeading.Text = string.Empty;
                this.maxHeading.Text = string.Empty;
                this.probeHeading.Text = string.Empty;
                this.couplingHeading.Text = string.Empty;
            }
        }

        /// <summary>
        /// When SampleRate is null, the label is localized with a single-space key and the value
        /// label is left as it is. Otherwise the label is localized and the value label is bound to
        /// SampleRate through the engineering-number converter.
        /// </summary>
        private void UpdateSampleRate()
        {
            if (this.viewModel.SampleRate == null)
                this.disposables.Add(this.sampleRateLabel.Localize(" "));
            else
            {
                this.disposables.Add(this.sampleRateLabel.Localize("SetupWizard.SampleRateLabel"));
                this.disposables.Add(this.sampleRateValueLabel.Localize((System.Linq.Expressions.Expression<Func<object>>)(() => this.sampleRateValueLabel.Text), (ViewModelBase)this.viewModel, new System.Linq.Expressions.Expression<Func<object>>[]
                {
                    () => this.viewModel.SampleRate
                }, GtkConverters.EngineeringNumberConverter));
            }
        }

        /// <summary>
        /// Same scheme as UpdateSampleRate, applied to Timebase and its two labels.
        /// </summary>
        private void UpdateTimebase()
        {
            if (this.viewModel.Timebase == null)
                this.disposables.Add(this.timebaseLabel.Localize(" "));
            else
            {
                this.disposables.Add(this.timebaseLabel.Localize("SetupWizard.TimebaseLabel"));
                this.disposables.Add(this.timebaseValueLabel.Localize((System.Linq.Expressions.Expression<Func<object>>)(() => this.timebaseValueLabel.Text), (ViewModelBase)this.viewModel, new System.Linq.Expressions.Expression<Func<object>>[]
                {
                    () => this.viewModel.Timebase
                }, GtkConverters.EngineeringNumberConverter));
            }
        }

        /// <summary>
        /// Rebuilds rows from scratch rather than applying the collection delta: it removes every
        /// child from the front until none remain, then disposes the previous row views.
        /// </summary>
        private void RebuildChannelRows()
        {
            while (((Container)this.channelList).Children.Length != 0)
                this.channelList.Remove(this.channelList.Children[0]);
            this.channelViewDisposables.Clear();
            foreach (SetupWizardItemViewModel item in this.viewModel.ChannelItems)
            {
                // The view locator picks each item's view. Results that are not
                // SetupWizardItemView are skipped, so they produce no row.
                if (this.viewLocator.CreateView(item) is SetupWizardItemView itemView)
                {
                    this.disposables.Add(itemView);
                    this.channelList.PackStart((Widget)itemView, false, false, 0U);
                    // Rows added after the dialog was first shown are hidden until shown.
                    itemView.ShowAll();
                    this.channelViewDisposables.Add(itemView);
                }
            }
        }

        /// <summary>
        /// 22 pixels per row plus rowSpacing, plus 280 for the fixed parts. For example, 4 channels
        /// give (22 + 5) * 4 + 280 = 388, and 0 channels give 280.
        /// </summary>
        private int CalculateHeight() => (22 + this.rowSpacing) * this.viewModel.ChannelItems.Count + 280;

        private void CreateChannelTable()
        {
            this.headerRow = new HBox();
            this.disposables.Add(this.headerRow);
            // Unnamed, blank spacer labels of widths 60 and 192 keep the heading labels lined up
            // over the matching columns in each row view.
            Label child1 = new Label()
            {
                WidthRequest = 60,
                Margin = 5
            };
            this.disposables.Add(child1);
            Label child2 = new Label()
            {
                WidthRequest = 192,
                Margin = 5
            };
            this.disposables.Add(child2);
            this.minHeading = new Label()
            {
                WidthRequest = 60,
                Halign = Align.Start,
                MarginLeft = 5,
                MarginRight = 5
            };
            this.disposables.Add(this.minHeading);
            this.maxHeading = new Label()
            {
                WidthRequest = 60,
                Halign = Align.Start,
                MarginLeft = 5,
                MarginRight = 5
            };
            this.disposables.Add(this.maxHeading);
            this.couplingHeading = new Label()
            {
                WidthRequest = 60,
                Halign = Align.Start,
                MarginLeft = 5,
                MarginRight = 5
            };
            this.disposables.Add(this.couplingHeading);
            // Probe gets twice the width of the other value columns.
            this.probeHeading = new Label()
            {
                WidthRequest = 120,
                Halign = Align.Start,
                MarginLeft = 5,
                MarginRight = 5
            };
            this.disposables.Add(this.probeHeading);
            this.headerRow.PackStart((Widget)child1, false, true, 0U);
            this.headerRow.PackStart((Widget)child2, false, true, 0U);
            this.headerRow.PackStart((Widget)this.minHeading, false, true, 0U);
            this.headerRow.PackStart((Widget)this.maxHeading, false, true, 0U);
            this.headerRow.PackStart((Widget)this.couplingHeading, false, true, 0U);
            this.headerRow.PackStart((Widget)this.probeHeading, false, true, 0U);
            this.Content.PackStart((Widget)this.headerRow, true, true, 0U);
            this.channelList = new VBox()
            {
                Halign = Align.Start,
                Margin = 10
            };
            this.disposables.Add(this.channelList);
            this.Content.PackStart((Widget)this.channelList, true, true, 0U);
            // Fills the rows from the items present at build time; later changes arrive through
            // OnChannelItemsChanged.
            this.RebuildChannelRows();
        }

        private void CreateInformationLabel()
        {
            Label child = new Label()
            {
                Halign = Align.Center,
                Valign = Align.Start,
                Wrap = true,
                Margin = 10
            };
            this.disposables.Add(child);
            this.disposables.Add(child.Localize("SetupWizard.Information"));
            this.Content.PackStart((Widget)child, true, true, 0U);
        }

        private void CreateSummary()
        {
            this.sampleRateLabel = new Label()
            {
                Halign = Align.Start
            };
            this.disposables.Add(this.sampleRateLabel);
            this.sampleRateValueLabel = new Label()
            {
                MarginLeft = 10
            };
            this.disposables.Add(this.sampleRateValueLabel);
            HBox child1 = new HBox();
            this.disposables.Add(child1);
            child1.PackStart((Widget)this.sampleRateLabel, true, true, 0U);
            child1.PackStart((Widget)this.sampleRateValueLabel, true, true, 0U);
            this.timebaseLabel = new Label()
            {
                Halign = Align.Start
            };
            this.disposables.Add(this.timebaseLabel);
            this.timebaseValueLabel = new Label()
            {
                MarginLeft = 5
            };
            this.disposables.Add(this.timebaseValueLabel);
            HBox child2 = new HBox();
            this.disposables.Add(child2);
            child2.PackStart((Widget)this.timebaseLabel, true, true, 0U);
            child2.PackStart((Widget)this.timebaseValueLabel, true, true, 0U);
            VBox child3 = new VBox()
            {
                Expand = true,
                Halign = Align.Center,
                Valign = Align.Start,
                Margin = 10
            };
            this.disposables.Add(child3);
            child3.PackStart((Widget)child1, true, true, 2U);
            child3.PackStart((Widget)child2, true, true, 2U);
            this.Content.PackStart((Widget)child3, false, true, 0U);
            // Runs once here for initial text; afterwards the value-change handlers call these
            // again.
            this.UpdateSampleRate();
            this.UpdateTimebase();
        }

        private void CreateButtons()
        {
            Label child1 = new Label();
            child1.SetSizeRequest(64, 22);
            this.disposables.Add(child1);
            this.disposables.Add(child1.Localize("SetupWizard.ApplySettingsLabel"));
            // The two true flags are passed straight to FixedButton; the label is the button's
            // child.
            this.applyButton = new FixedButton((Widget)child1, true, true)
            {
                WidthRequest = ButtonDimensions.LightBoxButtonWidth,
                HeightRequest = ButtonDimensions.LightBoxButtonHeight,
                MarginLeft = 7,
                MarginBottom = 10,
                MarginRight = 10
            };
            this.disposables.Add((IDisposable)this.applyButton);
            this.applyButton.Clicked += new EventHandler(this.OnApplyClicked);
            this.disposables.Add(Disposable.Create(() => this.applyButton.Clicked -= new EventHandler(this.OnApplyClicked)));
            Label child2 = new Label();
            child2.SetSizeRequest(64, 22);
            this.disposables.Add(child2);
            this.disposables.Add(child2.Localize("CommonTerms.Cancel"));
            this.cancelButton = new FixedButton((Widget)child2, true, true)
            {
                WidthRequest = ButtonDimensions.LightBoxButtonWidth,
                HeightRequest = ButtonDimensions.LightBoxButtonHeight,
                MarginBottom = 10,
                MarginLeft = 10,
                MarginRight = 10
            };
            this.disposables.Add((IDisposable)this.cancelButton);
            this.cancelButton.Clicked += new EventHandler(this.OnCancelClicked);
            this.disposables.Add(Disposable.Create(() => this.cancelButton.Clicked -= new EventHandler(this.OnCancelClicked)));
            HBox child3 = new HBox();
            this.disposables.Add(child3);
            child3.Margin = 5;
            child3.PackStart((Widget)this.applyButton, false, false, 0U);
            child3.PackEnd((Widget)this.cancelButton, false, false, 0U);
            // PackEnd keeps the button bar at the bottom of Content, below the sections packed
            // with PackStart.
            this.Content.PackEnd((Widget)child3, false, false, 0U);
        }

        /// <summary>
        /// Cancel is reached through the LightboxViewModelBase cast, while Apply uses the view
        /// model's OK command directly.
        /// </summary>
        private void OnCancelClicked(object sender, EventArgs e) => ((LightboxViewModelBase)this.viewModel).Cancel.Execute((object)null);

        private void OnApplyClicked(object sender, EventArgs e) => this.viewModel.OK.Execute((object)null);

        private void OnChannelItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => this.RebuildChannelRows();

        /// <summary>
        /// Height ignores any width and always matches CalculateHeight, so the dialog grows and
        /// shrinks with the channel count.
        /// </summary>
        protected override void OnGetPreferredHeight(out int minimumHeight, out int naturalHeight) => minimumHeight = naturalHeight = this.CalculateHeight();

        protected override void OnGetPreferredHeightForWidth(int width, out int minimumHeight, out int naturalHeight) => minimumHeight = naturalHeight = this.CalculateHeight();

        protected override void OnGetPreferredWidth(out int minimumWidth, out int naturalWidth) => minimumWidth = naturalWidth = 700;

        protected override void OnGetPreferredWidthForHeight(int height, out int minimumWidth, out int naturalWidth) => minimumWidth = naturalWidth = 700;

        /// <summary>
        /// The base is disposed first, then the dialog's own bindings, widgets and current channel
        /// row views.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
                return;
            this.disposables.Dispose();
            this.channelViewDisposables.Dispose();
        }

        private void OnSampleRateChanged(EngineeringNumber value) => this.UpdateSampleRate();

        private void OnTimebaseChanged(EngineeringNumber value) => this.UpdateTimebase();

        /// <summary>
        /// Enables or disables Apply to follow the view model's ApplyEnabled value.
        /// </summary>
        private void OnApplyEnabledChanged(bool isEnabled) => SensitivityExtensions.SetSensitive(this.applyButton, isEnabled);
    }
}
