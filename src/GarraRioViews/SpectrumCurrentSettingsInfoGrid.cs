/*
 * Shows four read-only spectrum settings (bin width, number of bins, collection time and time
 * gate) as label and value rows, kept in step with a SpectrumCurrentSettingsInfoViewModel. The
 * constructor builds the rows first and only then subscribes to the view model, because the update
 * handlers write into the value labels and row grids that the builders create. Formatted values
 * pass through the localizer, and three boolean view-model properties show or hide the bin-count
 * row, the time-gate row and the collection-time warning. Every subscription, localization
 * binding, help button and the custom CSS provider goes into one CompositeDisposable, which is
 * released when the widget is disposed.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Extensions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Resources;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions.Engineering;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Spectrum.Options;
using Velbebex.MVVM.IoC;

namespace GarraRioViews
{
    /// <summary>
    /// One-column grid of four one-row sub-grids, filled in top-to-bottom order by Init.
    /// </summary>
    internal sealed class SpectrumCurrentSettingsInfoGrid : Grid
    {
        private readonly SpectrumCurrentSettingsInfoViewModel viewModel;
        private Label TbBinWidth;
        private Label TbNumberOfBins;
        private Label TbCollectionTime;
        private Label TbTimeGate;
        private Label NumberOfBinsLabel;
        private Label BinWidthLabel;
        private Label CollectionTimeLabel;
        private Label TimeGateLabel;
        /// <summary>
        /// Holds the grid returned by CreateTrigGroup, which is the time-gate row, and
        /// UpdateIsTimeGateVisible shows or hides it.
        /// </summary>
        private Grid collectionTimeGrid;
        private Grid numberOfBinsGrid;
        /// <summary>
        /// Kept as a field, unlike the time-gate help button, because
        /// UpdateIsCollectionTimeWarningRequired shows it only while a warning applies.
        /// </summary>
        private ContextHelpButton heplbtnCollectionTime;
        private ThemeCssProvider theme;

        /// <summary>
        /// Defines the two style classes that TbCollectionTime switches between, identical except
        /// for color. The double-brace placeholders are filled in by ThemeCssProvider.
        /// </summary>
        const string cssBlock = @"
.normal_label {
  color: {{MainWindowForegroundColor}};
  font-size: {{$mediumFont}};
}

.warning_label {
  color: {{StoppedFrameColor}};
  font-size: {{$mediumFont}};
}
";

        private readonly Velbebex.MVVM.Resources.Localizer localizer = VelbebexIoC.Default.Resolve<Velbebex.MVVM.Resources.Localizer>(VelbebexIoC.DefaultInstanceName);
        /// <summary>
        /// Owns every subscription and disposable child created here, so one Dispose call releases
        /// them together.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public SpectrumCurrentSettingsInfoGrid(SpectrumCurrentSettingsInfoViewModel viewModel)
        {
            this.viewModel = viewModel;

            // Must run before AttachMethodUp, whose handlers dereference the labels and grids that
            // Init assigns.
            Init();

            AttachMethodUp();
        }

        private void Init()
        {
            ColumnHomogeneous = false;
            Halign = Align.Fill;

            // Kept alive in disposables, not in a using block, so the warning and normal classes
            // stay resolvable for the widget's lifetime.
            theme = new ThemeCssProvider(cssBlock, null);
            disposables.Add(theme);

            // Each builder also assigns its label fields as a side effect, and the theming calls
            // below depend on those fields already being set.
            var grp0 = CreateBinGroup();
            numberOfBinsGrid = CreateBinCountGroup();
            var grp2 = CreateCollectionTimeGroup();
            collectionTimeGrid = CreateTrigGroup();

            Attach(grp0, 0, 0, 1, 1);
            Attach(numberOfBinsGrid, 0, 1, 1, 1);
            Attach(grp2, 0, 2, 1, 1);
            Attach(collectionTimeGrid, 0, 3, 1, 1);

            // The shared theme is applied to every label except TbCollectionTime and then the
            // provider is released. TbCollectionTime is left out because its styling comes from
            // the local theme below.
            using (var provider = new ThemedCssProvider())
            {
                provider.ThemeWidget(BinWidthLabel);
                provider.ThemeWidget(TbBinWidth);
                provider.ThemeWidget(NumberOfBinsLabel);
                provider.ThemeWidget(TbNumberOfBins);
                provider.ThemeWidget(CollectionTimeLabel);
                provider.ThemeWidget(TimeGateLabel);
                provider.ThemeWidget(TbTimeGate);
            }

            // Registers both classes on TbCollectionTime so that later AddClass and RemoveClass
            // calls in UpdateIsCollectionTimeWarningRequired take effect.
            theme.ThemeWidget(TbCollectionTime,
                                new[]
                                {
                                    "normal_label",
                                    "warning_label",
                                },
                                false);
        }

        private Grid CreateBinGroup()
        {
            // Caption label on the left (Xalign 0), while the value label to its right expands and
            // right-aligns. The other three builders repeat this pattern.
            BinWidthLabel = new Label
            {
                Halign = Align.Fill,
                Xalign = 0,
                HeightRequest = 15
            };
            // The localization binding is disposable, so it is stored and removed when the widget
            // is disposed.
            disposables.Add(BinWidthLabel.Localize("Spectrum.BinWidth"));
            TbBinWidth = new Label
            {
                Halign = Align.Fill,
                Xalign = 1,
                Justify = Justification.Right,
                Hexpand = true,
                HeightRequest = 15
            };

            var grp = new Grid
            {
                Halign = Align.Fill,
                Hexpand = true
            };

            grp.Attach(BinWidthLabel, 0, 0, 1, 1);
            grp.Attach(TbBinWidth, 1, 0, 1, 1);
            return grp;
        }

        private Grid CreateBinCountGroup()
        {
            NumberOfBinsLabel = new Label
            {
                Halign = Align.Fill,
                Xalign = 0,
                HeightRequest = 15
            };
            disposables.Add(NumberOfBinsLabel.Localize("Spectrum.NumberOfBinsShort"));
            TbNumberOfBins = new Label
            {
                Halign = Align.Fill,
                Xalign = 1,
                Justify = Justification.Right,
                Hexpand = true,
                HeightRequest = 15
            };

            var grp = new Grid
            {
                Halign = Align.Fill,
                Hexpand = true,
                MarginTop = 5
            };
            grp.Attach(NumberOfBinsLabel, 0, 0, 1, 1);
            grp.Attach(TbNumberOfBins, 1, 0, 1, 1);
            return grp;
        }

        private Grid CreateCollectionTimeGroup()
        {
            CollectionTimeLabel = new Label
            {
                Halign = Align.Fill,
                Xalign = 0,
                HeightRequest = 15
            };
            disposables.Add(CollectionTimeLabel.Localize("Spectrum.CollectionTime"));
            TbCollectionTime = new Label
            {
                Halign = Align.Fill,
                Xalign = 1,
                Justify = Justification.Right,
                Hexpand = true,
                HeightRequest = 15
            };
            // This help button is not stored in disposables before it is assigned to the field,
            // and it starts hidden or shown according to the warning flag set in AttachMethodUp.
            heplbtnCollectionTime = new ContextHelpButton("Spectrum.CollectionTimeWarningInfo",
                                                            "IconsImages.General_InfoButton_alpha_40x40")
            {
                Halign = Align.End,
                MarginLeft = 5
            };
            disposables.Add(heplbtnCollectionTime);

            var hbox2 = new HBox();
            // The value label is packed without expanding, so the help button sits directly after
            // the text instead of at the far edge.
            hbox2.PackStart(TbCollectionTime, false, true, 0);
            hbox2.PackStart(heplbtnCollectionTime, false, false, 0);

            var grp = new Grid
            {
                Halign = Align.Fill,
                Hexpand = true,
                MarginTop = 5
            };
            // Row index 1 inside this one-row sub-grid. The rows above it hold no children.
            grp.Attach(CollectionTimeLabel, 0, 1, 1, 1);
            grp.Attach(hbox2, 1, 1, 1, 1);

            return grp;
        }

        private Grid CreateTrigGroup()
        {
            TimeGateLabel = new Label
            {
                Halign = Align.Fill,
                Xalign = 0,
                HeightRequest = 15
            };
            disposables.Add(TimeGateLabel.Localize("Spectrum.TimeGate"));
            TbTimeGate = new Label
            {
                Halign = Align.Fill,
                Xalign = 1,
                Justify = Justification.Right,
                Hexpand = true,
                HeightRequest = 15
            };
            var heplbtnTimeGate = new ContextHelpButton("Spectrum.TimeGateInfo",
                                                        "IconsImages.General_InfoButton_alpha_40x40")
            {
                Halign = Align.End,
                MarginLeft = 5
            };
            disposables.Add(heplbtnTimeGate);

            var hbox2 = new HBox();
            hbox2.PackStart(TbTimeGate, false, true, 0);
            hbox2.PackStart(heplbtnTimeGate, false, false, 0);

            var grp = new Grid
            {
                Halign = Align.Fill,
                Hexpand = true,
                MarginTop = 5
            };
            // Row index 2 inside its own sub-grid, which also leaves the rows above it empty.
            grp.Attach(TimeGateLabel, 0, 2, 1, 1);
            grp.Attach(hbox2, 1, 2, 1, 1);

            return grp;
        }

        /// <summary>
        /// Registers a handler for each watched property, then writes the current values directly
        /// so the labels are filled and the visibility and warning state are set before the first
        /// change notification arrives.
        /// </summary>
        private void AttachMethodUp()
        {
            disposables.Add(viewModel.AttachMethodUp(vm => vm.BinWidth, UpdateBinWidth));
            disposables.Add(viewModel.AttachMethodUp(vm => vm.NumberOfBins, UpdateNumberOfBins));
            disposables.Add(viewModel.AttachMethodUp(vm => vm.CollectionTime, UpdateCollectionTime));
            disposables.Add(viewModel.AttachMethodUp(vm => vm.TimeGate, UpdateTimeGate));
            disposables.Add(viewModel.AttachMethodUp(vm => vm.IsCollectionTimeWarningRequired,
                                                        UpdateIsCollectionTimeWarningRequired));
            disposables.Add(viewModel.AttachMethodUp(vm => vm.IsTimeGateVisible, UpdateIsTimeGateVisible));
            disposables.Add(viewModel.AttachMethodUp(vm => vm.IsNumberOfBinsVisible, UpdateIsNumberOfBinsVisible));

            // EngineeringNumber values are turned into resource strings and looked up through the
            // localizer. The bin count is a plain uint and goes through ToString, so for example
            // 4096 is shown as "4096".
            TbBinWidth.Text = localizer.GetString(viewModel.BinWidth.ToResourceString());
            TbNumberOfBins.Text = viewModel.NumberOfBins.ToString();
            TbCollectionTime.Text = localizer.GetString(viewModel.CollectionTime.ToResourceString());
            TbTimeGate.Text = localizer.GetString(viewModel.TimeGate.ToResourceString());
            UpdateIsCollectionTimeWarningRequired(viewModel.IsCollectionTimeWarningRequired);
            UpdateIsTimeGateVisible(viewModel.IsTimeGateVisible);
            UpdateIsNumberOfBinsVisible(viewModel.IsNumberOfBinsVisible);
        }

        /// <summary>
        /// When true, the bin-count row is re-enabled for ShowAll and its children are shown. When
        /// false, it is hidden by HideAndDisableShowAll.
        /// </summary>
        private void UpdateIsNumberOfBinsVisible(bool value)
        {
            if (value)
            {
                numberOfBinsGrid.ShowAndEnableShowAll();
                numberOfBinsGrid.ShowAll();
            }
            else
            {
                numberOfBinsGrid.HideAndDisableShowAll();
            }
        }

        private void UpdateIsTimeGateVisible(bool value)
        {
            if (value)
            {
                collectionTimeGrid.ShowAndEnableShowAll();
                collectionTimeGrid.ShowAll();
            }
            else
            {
                collectionTimeGrid.HideAndDisableShowAll();
            }
        }

        /// <summary>
        /// Swaps between the two style classes by removing one before adding the other, so the
        /// label never carries both. The help button is visible only while the warning is required.
        /// </summary>
        private void UpdateIsCollectionTimeWarningRequired(bool value)
        {
            if (value)
            {
                heplbtnCollectionTime.ShowAndEnableShowAll();
                heplbtnCollectionTime.ShowAll();
                TbCollectionTime.StyleContext.RemoveClass("normal_label");
                TbCollectionTime.StyleContext.AddClass("warning_label");
            }
            else
            {
                heplbtnCollectionTime.HideAndDisableShowAll();
                TbCollectionTime.StyleContext.RemoveClass("warning_label");
                TbCollectionTime.StyleContext.AddClass("normal_label");
            }
        }

        /// <summary>
        /// Releases subscriptions and children only on the disposing path, and does so before the
        /// base GTK widget is torn down so no handler runs against a disposed widget.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void UpdateBinWidth(EngineeringNumber value)
        {
            TbBinWidth.Text = localizer.GetString(value.ToResourceString());
        }

        private void UpdateNumberOfBins(uint value)
        {
            TbNumberOfBins.Text = value.ToString();
        }

        private void UpdateCollectionTime(EngineeringNumber value)
        {
            TbCollectionTime.Text = localizer.GetString(value.ToResourceString());
        }

        private void UpdateTimeGate(EngineeringNumber value)
        {
            TbTimeGate.Text = localizer.GetString(value.ToResourceString());
        }
    }
}
