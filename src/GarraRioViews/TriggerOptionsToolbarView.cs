/*
 * Builds a compact toolbar summary of the trigger settings: a title, one or two threshold values,
 * the source channel with a direction, digital or logic icon, and pre-trigger, type and mode
 * labels, all inside a plus/minus group whose buttons call the view model's previous and next
 * threshold actions. The constructor builds the widgets first, then binds view-model properties to
 * handler methods, then invalidates the view model. Visibility handlers read several view-model
 * flags together rather than relying only on the value passed to them. Clicking the summary opens
 * the advanced options panel, and hovering over it highlights its text together. Bindings, themed
 * widgets and the CSS provider are collected in one CompositeDisposable that Dispose releases.
 */
using Gtk;
using Pango;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.GTK.Helpers.Converters;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.Common.Types.Drawing;
using Velbebex.Helpers.Triggers;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Toolbars;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;

namespace GarraRioViews
{
    /// <summary>
    /// A horizontal box that holds a single plus/minus group wrapping the clickable trigger
    /// summary.
    /// </summary>
    internal sealed class TriggerOptionsToolbarView : HBox
    {
        /// <summary>
        /// Records which threshold text boxes are packed into the threshold box, so that a relayout
        /// happens only when the wanted layout differs.
        /// </summary>
        private enum ThresholdLayout
        {
            SingleThreshold,
            DualThreshold,
            /// <summary>
            /// Starting value, which differs from both real layouts, so the first time the layout
            /// is applied it always packs the widgets.
            /// </summary>
            Unset
        }

        /// <summary>
        /// Source of every displayed value and of the threshold-step, show-panel and invalidate
        /// actions.
        /// </summary>
        private readonly TriggerOptionsToolbarViewModel viewModel;

        /// <summary>
        /// Pixel size requested for the plus/minus group; groupHeight and groupWidth are read only
        /// once, in BuildLayout.
        /// </summary>
        private int groupWidth = 165;

        private int groupHeight = 52;

        /// <summary>
        /// Maximum width given to each of the three threshold text boxes.
        /// </summary>
        private int thresholdTextWidth = 65;

        /// <summary>
        /// Resolved once from the default IoC instance; OnDirectionChanged uses it to run widget
        /// changes through InvokeOnMainThread.
        /// </summary>
        private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);

        /// <summary>
        /// Created lazily by UpdateCss and kept for later reloads, so the "disabled" variable is
        /// defined on the same engine that the theme provider was built with.
        /// </summary>
        private VariableSubstitutionEngine variableEngine;

        private readonly CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// Created on the first UpdateCss call, so it is null until BuildLayout has called
        /// UpdateCss.
        /// </summary>
        private ThemeCssProvider themeProvider;

        private PlusMinusGroup thresholdGroup;

        private EventBox advancedOptionsButton;

        private VBox thresholdBox;

        private FixedSizedTextBox singleThresholdText;

        private FixedSizedTextBox firstThresholdText;

        private FixedSizedTextBox secondThresholdText;

        private Label modeLabel;

        private Label typeLabel;

        private Label preTriggerLabel;

        private FixedSizedTextBox sourceText;

        private Label titleLabel;

        private ThemedImage directionImage;

        private ThemedImage digitalImage;

        private ThemedImage logicImage;

        private Grid imageGrid;

        /// <summary>
        /// Tracks which threshold text boxes are currently packed; it changes only in
        /// OnHasThreshold2Changed.
        /// </summary>
        private ThresholdLayout thresholdLayout = ThresholdLayout.Unset;

        public TriggerOptionsToolbarView(TriggerOptionsToolbarViewModel viewModel)
        {
            this.viewModel = viewModel;
            // Layout must come first, because BindViewModel attaches bindings to widgets that
            // BuildLayout creates.
            BuildLayout();
            BindViewModel();
            // Runs after the bindings exist, so any change notifications that Invalidate raises
            // reach the handlers attached in BindViewModel.
            this.viewModel.Invalidate();
        }

        private void BuildLayout()
        {
            Widget widget = CreateSummaryGrid();
            // The summary grid sits inside an EventBox so that clicks and pointer enter/leave on
            // the whole summary can be handled in one place.
            advancedOptionsButton = new EventBox
            {
                Margin = 0,
                Accessible = 
                {
                    Name = "AdvancedTriggerOptionsButton"
                },
                Valign = Align.Fill,
                Halign = Align.Fill
            };
            advancedOptionsButton.Add(widget);
            // The group wraps the summary button, and its down and up buttons call the view
            // model's PreviousThreshold and NextThreshold actions.
            PlusMinusGroup plusMinusGroup = new PlusMinusGroup(advancedOptionsButton, viewModel.PreviousThreshold, viewModel.NextThreshold, 20, 11, largeRadius: true, showBorder: false)
            {
                Accessible = 
                {
                    Name = "TriggerOptionsToolbarView"
                }
            };
            plusMinusGroup.DownButton.Accessible.Name = "PreviousTriggerThresholdButton";
            plusMinusGroup.UpButton.Accessible.Name = "NextTriggerThresholdButton";
            plusMinusGroup.HeightRequest = groupHeight;
            plusMinusGroup.WidthRequest = groupWidth;
            // Starts insensitive; OnAvailableChanged turns it on once the view model reports that
            // the trigger is available.
            plusMinusGroup.Sensitive = false;
            thresholdGroup = plusMinusGroup;
            disposables.Add(thresholdGroup);
            Add(thresholdGroup);
            advancedOptionsButton.ButtonReleaseEvent += AdvancedTriggerOptionsButton_OnButtonReleaseEvent;
            advancedOptionsButton.EnterNotifyEvent += AdvancedTriggerOptionsButton_OnEnterNotifyEvent;
            advancedOptionsButton.LeaveNotifyEvent += AdvancedTriggerOptionsButton_OnLeaveNotifyEvent;
            // UpdateCss creates themeProvider, so it has to run before the ThemeWidget calls
            // below, which would otherwise hit a null provider.
            UpdateCss();
            // Each ThemeWidget call attaches CSS class names defined in the stylesheet built by
            // UpdateCss, such as hover_text_color, which only changes colour in the hover state.
            themeProvider.ThemeWidget(titleLabel, new string[2]
            {
                "velbebex_medium_font_size",
                "title_label_colour"
            });
            themeProvider.ThemeWidget(singleThresholdText, new string[1]
            {
                "hover_text_color"
            });
            themeProvider.ThemeWidget(firstThresholdText, new string[1]
            {
                "hover_text_color"
            });
            themeProvider.ThemeWidget(secondThresholdText, new string[1]
            {
                "hover_text_color"
            });
            themeProvider.ThemeWidget(sourceText, new string[1]
            {
                "source_channel_color"
            });
            themeProvider.ThemeWidget(modeLabel, new string[2]
            {
                "velbebex_extra_small_font_size",
                "hover_text_color"
            });
            themeProvider.ThemeWidget(preTriggerLabel, new string[2]
            {
                "velbebex_extra_small_font_size",
                "hover_text_color"
            });
            themeProvider.ThemeWidget(typeLabel, new string[2]
            {
                "velbebex_extra_small_font_size",
                "hover_text_color"
            });
            disposables.Add(themeProvider);
            ShowAll();
        }

        private void AdvancedTriggerOptionsButton_OnButtonReleaseEvent(object sender, ButtonReleaseEventArgs args)
        {
            // Button 1 is the primary mouse button, so other buttons do not open the panel.
            if (args.Event.Button == 1)
            {
                viewModel.ShowPanel.Execute(null);
            }
        }

        /// <summary>
        /// Setting Prelight, the GTK hover state, on every text widget makes their :hover rules
        /// apply together while the pointer is anywhere over the summary, not only over the widget
        /// under it; the title is not included here.
        /// </summary>
        private void AdvancedTriggerOptionsButton_OnEnterNotifyEvent(object sender, EnterNotifyEventArgs args)
        {
            singleThresholdText.StyleContext.State = StateFlags.Prelight;
            firstThresholdText.StyleContext.State = StateFlags.Prelight;
            secondThresholdText.StyleContext.State = StateFlags.Prelight;
            sourceText.StyleContext.State = StateFlags.Prelight;
            modeLabel.StyleContext.State = StateFlags.Prelight;
            preTriggerLabel.StyleContext.State = StateFlags.Prelight;
            typeLabel.StyleContext.State = StateFlags.Prelight;
        }

        /// <summary>
        /// Restores the normal state set in the enter handler, so the hover colour does not stay on
        /// after the pointer leaves.
        /// </summary>
        private void AdvancedTriggerOptionsButton_OnLeaveNotifyEvent(object sender, LeaveNotifyEventArgs args)
        {
            singleThresholdText.StyleContext.State = StateFlags.Normal;
            firstThresholdText.StyleContext.State = StateFlags.Normal;
            secondThresholdText.StyleContext.State = StateFlags.Normal;
            sourceText.StyleContext.State = StateFlags.Normal;
            modeLabel.StyleContext.State = StateFlags.Normal;
            preTriggerLabel.StyleContext.State = StateFlags.Normal;
            typeLabel.StyleContext.State = StateFlags.Normal;
        }

        /// <summary>
        /// Lays the summary out on a homogeneous grid whose cells all share one size, with the
        /// threshold box on the left and the right-aligned labels in three stacked bands.
        /// </summary>
        private Widget CreateSummaryGrid()
        {
            titleLabel = new Label("Trigger")
            {
                Valign = Align.Fill,
                Halign = Align.Fill,
                Ellipsize = EllipsizeMode.End,
                MaxWidthChars = 11
            };
            titleLabel.SetAlignment(0f, 0f);
            thresholdBox = CreateThresholdBox();
            sourceText = new FixedSizedTextBox
            {
                Halign = Align.Fill,
                Valign = Align.End,
                MaxWidth = 50,
                MaxHeight = 25,
                Hexpand = true,
                CropText = true,
                MarginRight = 2,
                Ellipsize = EllipsizeMode.Middle,
                MaxFontSize = FontSizeVariables.ExtraSmallFontSize
            };
            // The placeholder text is replaced by the Offset binding in BindViewModel.
            preTriggerLabel = new Label("foo %")
            {
                Valign = Align.Fill,
                Halign = Align.Fill,
                Ellipsize = EllipsizeMode.End,
                MaxWidthChars = 11
            };
            typeLabel = new Label("Type")
            {
                Valign = Align.Fill,
                Halign = Align.Fill,
                Ellipsize = EllipsizeMode.End,
                MaxWidthChars = 11
            };
            modeLabel = new Label("Mode")
            {
                Valign = Align.Fill,
                Halign = Align.Fill,
                Ellipsize = EllipsizeMode.End,
                MaxWidthChars = 11
            };
            sourceText.SetAlignment(1f, 0f);
            preTriggerLabel.SetAlignment(1f, 0f);
            typeLabel.SetAlignment(1f, 0f);
            modeLabel.SetAlignment(1f, 0f);
            // The direction image name comes from the view model's current direction;
            // OnDirectionChanged replaces this widget whenever the direction changes.
            directionImage = new ThemedImage(TriggerLocalisations.ToTriggerToolbarDirectionImage(viewModel.Direction), isInverted: false, 18, 10)
            {
                Halign = Align.End
            };
            digitalImage = new ThemedImage("Triggers.Digital_40x72", isInverted: false, 18, 10)
            {
                Halign = Align.End
            };
            logicImage = new ThemedImage("Triggers.Logic_40x72", isInverted: false, 18, 10)
            {
                Halign = Align.End
            };
            // Only the digital and logic images go into disposables; directionImage is replaced at
            // run time and is disposed separately.
            disposables.Add(digitalImage);
            disposables.Add(logicImage);
            Grid grid = new Grid
            {
                Halign = Align.Fill,
                Valign = Align.Fill,
                Vexpand = false,
                Hexpand = true,
                RowHomogeneous = true,
                ColumnHomogeneous = true,
                MarginLeft = 5,
                MarginRight = 5,
                MarginTop = 2,
                MarginBottom = 2
            };
            // The empty box spans 20 columns and 12 rows, which fixes the grid size; for example
            // the title takes columns 0 to 7 of rows 0 to 3, and the threshold box columns 0 to 10
            // of rows 4 to 11.
            grid.Attach(new HBox(), 0, 0, 20, 12);
            grid.Attach(titleLabel, 0, 0, 8, 4);
            grid.Attach(thresholdBox, 0, 4, 11, 8);
            imageGrid = new Grid
            {
                Halign = Align.End,
                Valign = Align.Fill,
                Hexpand = true
            };
            imageGrid.Attach(sourceText, 0, 0, 1, 1);
            // The direction, digital and logic images share cell (1, 0); UpdateTriggerImages and
            // OnIsTriggerOnChanged decide which of them is visible.
            imageGrid.Attach(directionImage, 1, 0, 1, 1);
            imageGrid.Attach(digitalImage, 1, 0, 1, 1);
            imageGrid.Attach(logicImage, 1, 0, 1, 1);
            grid.Attach(imageGrid, 8, 0, 12, 3);
            // Pre-trigger, type and mode take columns 11 to 19 in three-row bands starting at rows
            // 3, 6 and 9.
            grid.Attach(preTriggerLabel, 11, 3, 9, 3);
            grid.Attach(typeLabel, 11, 6, 9, 3);
            grid.Attach(modeLabel, 11, 9, 9, 3);
            return grid;
        }

        /// <summary>
        /// Creates the three threshold text boxes but packs none of them; the returned box stays
        /// empty until OnHasThreshold2Changed packs the single box or the pair.
        /// </summary>
        private VBox CreateThresholdBox()
        {
            VBox vBox = new VBox();
            vBox.Valign = Align.Fill;
            vBox.MarginLeft = 2;
            vBox.ResizeMode = ResizeMode.Queue;
            // The single-threshold box gets height 25 and may expand, while each of the paired
            // boxes gets height 20, so that two of them fit in the same space.
            singleThresholdText = new FixedSizedTextBox
            {
                Halign = Align.Fill,
                Valign = Align.Fill,
                MaxWidth = thresholdTextWidth,
                MaxHeight = 25,
                Hexpand = true,
                CropText = true
            };
            disposables.Add(singleThresholdText);
            firstThresholdText = new FixedSizedTextBox
            {
                Halign = Align.Fill,
                Valign = Align.Fill,
                MaxWidth = thresholdTextWidth,
                MaxHeight = 20,
                CropText = true
            };
            disposables.Add(firstThresholdText);
            secondThresholdText = new FixedSizedTextBox
            {
                Halign = Align.Fill,
                Valign = Align.Fill,
                MaxWidth = thresholdTextWidth,
                MaxHeight = 20,
                CropText = true
            };
            disposables.Add(secondThresholdText);
            return vBox;
        }

        private void BindViewModel()
        {
            // Each attachment or localization returns a disposable that goes into disposables, so
            // Dispose detaches every binding.
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.HasThreshold2, OnHasThreshold2Changed));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.Color, OnColorChanged));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.Available, OnAvailableChanged));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsTriggerOn, OnIsTriggerOnChanged));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsDigitalTrigger, OnIsDigitalTriggerChanged));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsLogicTrigger, OnIsLogicTriggerChanged));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.SourceIsDigital, OnSourceIsDigitalChanged));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.Source, OnSourceChanged));
            disposables.Add(titleLabel.Localize("Triggers.Title"));
            // The single and first threshold boxes both show Threshold1; only one of them is
            // packed at a time.
            disposables.Add(singleThresholdText.Localize(() => singleThresholdText.ContentText, viewModel, new Expression<Func<object>>[] { () => viewModel.Threshold1 }, GtkConverters.EngineeringNumberConverter));
            disposables.Add(firstThresholdText.Localize(() => firstThresholdText.ContentText, viewModel, new Expression<Func<object>>[] { () => viewModel.Threshold1 }, GtkConverters.EngineeringNumberConverter));
            disposables.Add(secondThresholdText.Localize(() => secondThresholdText.ContentText, viewModel, new Expression<Func<object>>[] { () => viewModel.Threshold2 }, GtkConverters.EngineeringNumberConverter));
            disposables.Add(modeLabel.Localize("Triggers.TriggerMode"));
            // modeLabel is both localized by key and bound to Mode through TriggerModeToText;
            // preTriggerLabel pairs a key with the Offset binding in the same way.
            disposables.Add(modeLabel.Localize(() => modeLabel.Text, viewModel, new Expression<Func<object>>[] { () => (object)viewModel.Mode }, TriggerModeToText));
            disposables.Add(preTriggerLabel.Localize("Triggers.PreTrigger"));
            disposables.Add(preTriggerLabel.Localize(() => preTriggerLabel.Text, viewModel, new Expression<Func<object>>[] { () => viewModel.Offset }, GtkConverters.EngineeringNumberConverter));
            disposables.Add(typeLabel.Localize(() => typeLabel.Text, viewModel, new Expression<Func<object>>[] { () => (object)viewModel.Type }, TriggerTypeToText));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsPanelOpen, OnIsPanelOpenChanged));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.Direction, OnDirectionChanged));
        }

        /// <summary>
        /// Converts the first bound value to the mode's resource string. An empty array or a value
        /// that cannot be cast returns null, while a null value falls through to the default
        /// TriggerMode.
        /// </summary>
        private static string TriggerModeToText(object[] values)
        {
            TriggerMode mode = default(TriggerMode);
            if (values.Length == 0)
            {
                return null;
            }
            try
            {
                if (values[0] != null)
                {
                    mode = (TriggerMode)values[0];
                }
            }
            catch (InvalidCastException)
            {
                return null;
            }
            return mode.ToResourceString();
        }

        /// <summary>
        /// Converts the first bound value to the type's resource string. A null or empty array, or
        /// a first value that is not a TriggerType, yields the literal "{}".
        /// </summary>
        private string TriggerTypeToText(object[] values)
        {
            string result = "{}";
            if (values != null && values.Length >= 1)
            {
                object obj = values[0];
                if (!(obj is TriggerType))
                {
                    return result;
                }
                TriggerType type = (TriggerType)obj;
                result = type.ToResourceString();
            }
            return result;
        }

        /// <summary>
        /// Repacks the threshold box for one or two thresholds. It does nothing when the layout is
        /// already in place or the trigger is off, so a change made while the trigger is off is
        /// applied later by OnIsTriggerOnChanged.
        /// </summary>
        private void OnHasThreshold2Changed(bool hasThreshold2)
        {
            ThresholdLayout layout = hasThreshold2 ? ThresholdLayout.DualThreshold : ThresholdLayout.SingleThreshold;
            if (thresholdLayout == layout || !viewModel.IsTriggerOn)
            {
                return;
            }
            if (layout == ThresholdLayout.SingleThreshold)
            {
                firstThresholdText.SafeRemove();
                secondThresholdText.SafeRemove();
                // PackEnd puts the single box at the bottom of the vertical box, next to the
                // summary's lower edge.
                thresholdBox.PackEnd(singleThresholdText, expand: false, fill: false, 0u);
                singleThresholdText.Visible = true;
            }
            else
            {
                singleThresholdText.SafeRemove();
                // Packing the second box to the end first and the first box after it places the
                // first threshold above the second.
                thresholdBox.PackEnd(secondThresholdText, expand: false, fill: false, 0u);
                thresholdBox.PackEnd(firstThresholdText, expand: false, fill: false, 0u);
                // Visible is set explicitly because widgets packed after ShowAll in BuildLayout
                // may not be shown yet.
                firstThresholdText.Visible = true;
                secondThresholdText.Visible = true;
            }
            QueueDraw();
            // The layout is recorded only after repacking, so an early return above leaves the
            // stored layout unchanged.
            thresholdLayout = layout;
        }

        private void OnAvailableChanged(bool available)
        {
            // Enables or disables the whole group, both step buttons and the clickable summary
            // together.
            thresholdGroup.Sensitive = available;
        }

        private void OnIsTriggerOnChanged(bool isTriggerOn)
        {
            if (isTriggerOn)
            {
                // Applies a threshold layout that OnHasThreshold2Changed skipped while the trigger
                // was off.
                OnHasThreshold2Changed(viewModel.HasThreshold2);
            }
            // Digital and logic triggers keep their threshold box, source and direction arrow
            // hidden, as UpdateThresholdVisibility and UpdateTriggerImages choose.
            bool hasSource = !viewModel.IsDigitalTrigger && !viewModel.IsLogicTrigger;
            directionImage.Visible = isTriggerOn && hasSource;
            // The threshold box also hides when the source channel is digital, which matches the
            // rule in UpdateThresholdVisibility.
            thresholdBox.Visible = isTriggerOn && hasSource && !viewModel.SourceIsDigital;
            sourceText.Visible = isTriggerOn && hasSource;
            preTriggerLabel.Visible = isTriggerOn;
            typeLabel.Visible = isTriggerOn;
            // None mode has no threshold for the plus/minus buttons to step.
            thresholdGroup.DownButton.Sensitive = isTriggerOn;
            thresholdGroup.UpButton.Sensitive = isTriggerOn;
            thresholdBox.QueueDraw();
        }

        /// <summary>
        /// A change of digital or logic type affects source, threshold and icon visibility
        /// together, so all three updates run; the logic handler below does the same.
        /// </summary>
        private void OnIsDigitalTriggerChanged(bool isDigitalTrigger)
        {
            UpdateSourceVisibility();
            UpdateThresholdVisibility();
            UpdateTriggerImages();
        }

        private void OnIsLogicTriggerChanged(bool isLogicTrigger)
        {
            UpdateSourceVisibility();
            UpdateThresholdVisibility();
            UpdateTriggerImages();
        }

        private void UpdateSourceVisibility()
        {
            // Digital and logic triggers have no single source channel, so the source text is
            // hidden for them, as it is in None mode.
            sourceText.Visible = viewModel.IsTriggerOn && !viewModel.IsDigitalTrigger && !viewModel.IsLogicTrigger;
        }

        private void OnSourceIsDigitalChanged(bool sourceIsDigital)
        {
            UpdateThresholdVisibility();
        }

        /// <summary>
        /// Threshold values are shown only for an active trigger on an analog source that is not a
        /// digital or logic trigger.
        /// </summary>
        private void UpdateThresholdVisibility()
        {
            bool isDigitalTrigger = viewModel.IsDigitalTrigger;
            bool isLogicTrigger = viewModel.IsLogicTrigger;
            bool sourceIsDigital = viewModel.SourceIsDigital;
            thresholdBox.Visible = viewModel.IsTriggerOn && !(isDigitalTrigger || isLogicTrigger || sourceIsDigital);
        }

        /// <summary>
        /// Picks one of the three images that share a cell. The digital check comes first, so if
        /// both flags were set the digital image would be shown. Unlike the direction image, the
        /// digital and logic images here do not depend on IsTriggerOn.
        /// </summary>
        private void UpdateTriggerImages()
        {
            bool isDigitalTrigger = viewModel.IsDigitalTrigger;
            bool isLogicTrigger = viewModel.IsLogicTrigger;
            if (!isDigitalTrigger && !isLogicTrigger)
            {
                directionImage.Visible = viewModel.IsTriggerOn;
                digitalImage.Visible = false;
                logicImage.Visible = false;
            }
            else if (isDigitalTrigger)
            {
                directionImage.Visible = false;
                digitalImage.Visible = true;
                logicImage.Visible = false;
            }
            else
            {
                directionImage.Visible = false;
                digitalImage.Visible = false;
                logicImage.Visible = true;
            }
        }

        /// <summary>
        /// Builds the stylesheet, with the current source colour written in directly and {{...}}
        /// placeholders left for the variable engine to fill, then creates the theme provider or
        /// reloads it.
        /// </summary>
        private void UpdateCss()
        {
            string content = "\r\n.source_channel_color,\r\n.source_channel_color:hover {\r\n  color: " + ColorExtensions.ToCssString(viewModel.Color) + ";\r\n  font-size: {{$mediumFont}};\r\n}\r\n.source_channel_color:{{$disabled}} {\r\n  color: {{UpDownGroupContainerDisabledForegroundColor}};\r\n}\r\n\r\n.title_label_colour {\r\n  color: {{UpDownGroupContainerEnabledTitleColor}};\r\n}\r\n.title_label_colour:{{$disabled}} {\r\n  color: {{UpDownGroupContainerDisabledForegroundColor}};\r\n}\r\n\r\n.hover_text_color:hover {\r\n  color: {{UpDownGroupContainerHoverForegroundColor}};\r\n}\r\n";
            if (variableEngine == null)
            {
                variableEngine = new VariableSubstitutionEngine();
            }
            // Defines "disabled" as "insensitive" for the mapping tied to GTK version 3.18, and as
            // "disabled" for the mapping with no version; the engine chooses between them.
            variableEngine.Define("disabled", new List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3u, 18u), "insensitive"),
                new VariableMapping(null, "disabled")
            });
            if (themeProvider == null)
            {
                themeProvider = new ThemeCssProvider(content, variableEngine);
            }
            else
            {
                // Reloading the existing provider keeps the widget themes from BuildLayout
                // attached while the colour in the stylesheet changes.
                themeProvider.LoadCss(content);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // directionImage is disposed directly because it is not in disposables.
                directionImage.Dispose();
                advancedOptionsButton.ButtonReleaseEvent -= AdvancedTriggerOptionsButton_OnButtonReleaseEvent;
                advancedOptionsButton.EnterNotifyEvent -= AdvancedTriggerOptionsButton_OnEnterNotifyEvent;
                advancedOptionsButton.LeaveNotifyEvent -= AdvancedTriggerOptionsButton_OnLeaveNotifyEvent;
                // Releases the bindings, themed widgets, plus/minus group and theme provider
                // collected during construction.
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The source colour is written into the stylesheet text, so a colour change requires
        /// rebuilding and reloading the CSS.
        /// </summary>
        private void OnColorChanged(Velbebex.Common.Types.Drawing.Color color)
        {
            UpdateCss();
        }

        private void OnSourceChanged(string source)
        {
            // A null source leaves the previous text in place.
            if (source != null)
            {
                sourceText.ContentText = source;
            }
        }

        private void OnIsPanelOpenChanged(bool isPanelOpen)
        {
            // Highlights the group while the advanced options panel is open.
            thresholdGroup.SetSelectedState(viewModel.IsPanelOpen);
        }

        private void OnDirectionChanged(ReactiveTriggerThresholdDirection direction)
        {
            // The widget swap is done through the synchronizer's InvokeOnMainThread. The image is
            // rebuilt because a ThemedImage receives its image name only when it is constructed.
            synchronizer.InvokeOnMainThread(delegate
            {
                // The old image is removed from the grid before it is disposed, and the new one
                // takes the same cell (1, 0).
                imageGrid.Remove(directionImage);
                directionImage.Dispose();
                directionImage = new ThemedImage(TriggerLocalisations.ToTriggerToolbarDirectionImage(direction), isInverted: false, 18, 10)
                {
                    Halign = Align.End
                };
                imageGrid.Attach(directionImage, 1, 0, 1, 1);
                // The new image is only shown when the trigger is on and is not a digital or logic
                // trigger, matching the visibility that OnIsTriggerOnChanged sets.
                if (viewModel.IsTriggerOn && !viewModel.IsDigitalTrigger && !viewModel.IsLogicTrigger)
                {
                    directionImage.Show();
                }
            });
        }
    }
}
