/*
 * Builds a timebase toolbar with a title and an editable timebase value on the left, and a sample
 * or bin count plus the sample rate on the right. Both sides sit inside an event box, which a
 * plus/minus group wraps together with the view model's Previous and Next. The constructor lays
 * out the widgets and applies the theme CSS, then attaches the view-model bindings, and only then
 * calls Invalidate. Each binding pushes one view-model property into a label, a style class or a
 * visibility swap, and a culture change re-runs the texts that are localized by hand. Every
 * subscription, theme provider and owned control goes into one CompositeDisposable, which Dispose
 * releases.
 */
using Gtk;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.Toolbars;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.Interfaces.Timebase;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.ViewModels.Timebase;
using Velbebex.Services.Helpers;
using GarraRioViews;

namespace GarraRio.GTK.Toolbars
{
    public class TimebaseToolbarView : HBox
    {
        /// <summary>
        /// View model read by every binding and handler; it is set in the constructor before any
        /// widget is built.
        /// </summary>
        private readonly TimebaseToolbarViewModel                _vm;
        /// <summary>
        /// Resolved from the IoC container when the field is initialised, so it exists before
        /// Initialise and BindBindings run; it translates the resource keys for every text set by
        /// hand here.
        /// </summary>
        private readonly Localizer                               _localizer           = VelbebexIoC.Default.Resolve<Localizer>();
        /// <summary>
        /// Holds the text box, the plus/minus group, the theme provider and every binding
        /// subscription, so one Dispose call releases them all.
        /// </summary>
        private readonly CompositeDisposable                     _disposables         = new CompositeDisposable();
        /// <summary>
        /// Surrounds the whole content grid, so enter, leave and button-release events anywhere on
        /// the toolbar reach the handlers below.
        /// </summary>
        private          EventBox                                _buttonBackgroundBox;
        private          PlusMinusGroup                          _upDownGroup;
        private          Label                                   _titleLabel;
        private          FixedSizedTextBox                       _timebaseText;
        private          Label                                   _sampleRateLabel;
        private          Label                                   _numberSamplesLabel;
        private          Label                                   _sampleRateValueLabel;
        private          Label                                   _samplesValueLabel;
        private          Label                                   _numberBinsLabel;
        private          Label                                   _numberBinsValueLabel;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="vm"></param>
        public TimebaseToolbarView(TimebaseToolbarViewModel vm)
        {
            _vm = vm;
            Initialise();
            BindBindings();

            // Called last, once every AttachMethodUp handler is in place, so any change the view
            // model raises from it reaches the labels.
            _vm.Invalidate();
        }

        private void Initialise()
        {
            var upDownGrid = new Grid
            {
                Halign  = Align.Fill,
                Vexpand = false,
                Hexpand = true
            };

            // Not homogeneous, so the title keeps the top and the timebase text, packed at the
            // end, sits at the bottom.
            var leftBox = new VBox(false, 0)
            {
                Halign     = Align.Start,
                MarginLeft = 4,
                MarginTop = 2,
                MarginBottom = 2
            };
            // Homogeneous, so the visible rows on the right share the height equally, whichever
            // label pair ShowWidgets leaves shown.
            var rightBox = new VBox(true, 0)
            {
                Halign      = Align.End,
                MarginRight = 4,
                MarginTop = 2,
                MarginBottom = 2
            };
            _titleLabel = new Label("-")
            {
                Halign = Align.Start,
                Valign = Align.Start
            };

            // WidthRequest and MaxWidth are both 115, so the timebase value keeps a fixed-width
            // slot.
            _timebaseText = new FixedSizedTextBox
            {
                WidthRequest = 115,
                Halign       = Align.Start,
                Valign       = Align.End,
                MaxWidth = 115,
                MaxHeight = 25,
                SplitStrings = { " " },
                Templates = new[] { "{0}", "{0} {1}" }
            };
            _disposables.Add(_timebaseText);
            _numberSamplesLabel = new Label("No. Samples")
            {
                Halign = Align.End,
                Valign = Align.Start
            };

            _sampleRateLabel = new Label("Sample Rate")
            {
                Halign = Align.End,
            };
            _samplesValueLabel = new Label("0 S")
            {
                Halign = Align.End,
            };
            _sampleRateValueLabel = new Label("0 S/s")
            {
                Halign = Align.End,
                Valign = Align.End
            };
            _numberBinsLabel = new Label("No. bins")
            {
                Halign = Align.End,
                Valign = Align.Start
            };
            _numberBinsValueLabel = new Label("0")
            {
                Halign = Align.End
            };

            leftBox.PackStart(_titleLabel, false, false, 0);
            leftBox.PackEnd(_timebaseText, false, false, 0);

            // The sample caption and value come first, then the bin caption and value, and only
            // one of these pairs is shown at a time; the sample rate caption follows, and its
            // value is packed at the end.
            rightBox.PackStart(_numberSamplesLabel, false, false, 0);
            rightBox.PackStart(_samplesValueLabel, false, false, 0);
            rightBox.PackStart(_numberBinsLabel, false, false, 0);
            rightBox.PackStart(_numberBinsValueLabel, false, false, 0);
            rightBox.PackStart(_sampleRateLabel, false, false, 0);
            rightBox.PackEnd(_sampleRateValueLabel, false, false, 0);

            var leftEditableBox = new FixedBox(true, true)
            {
                 Hexpand = true,
                 Vexpand = true
            };
            leftEditableBox.Add(leftBox);
            var rightEditableBox = new FixedBox(true, true)
            {
                Hexpand = false,
                Vexpand = true,
                WidthRequest = 60
            };
            rightEditableBox.Add(rightBox);
            // Column 0 expands to take the spare width, while column 1 does not expand and
            // requests 60 pixels.
            upDownGrid.Attach(leftEditableBox, 0, 0, 1, 1);
            upDownGrid.Attach(rightEditableBox, 1, 0, 1, 1);

            _buttonBackgroundBox = new EventBox
            {
                Valign = Align.Fill,
                Halign = Align.Fill
            };
            _buttonBackgroundBox.Add(upDownGrid);
            
            // The group takes the background box as its content along with the view model's
            // Previous and Next, and it is the only child packed into this HBox.
            _upDownGroup = new PlusMinusGroup(_buttonBackgroundBox, _vm.Previous, _vm.Next, 20, 11, true, false)
            {
                HeightRequest = 52,
                WidthRequest  = 175
            };
            _disposables.Add(_upDownGroup);

            PackStart(_upDownGroup, false, false, 0);

            ApplyThemeBindings();

            // Shows every widget for now; once ScopeIsSelected is bound, ShowWidgets hides one
            // label pair.
            ShowAll();
        }

        private void ApplyThemeBindings()
        {
            var substitutions = new VariableSubstitutionEngine();
            // Maps the {{$disabled}} placeholder in ColourCss to a state name: insensitive for GTK
            // 3.18 and disabled for the entry with no version, matching GTK's rename of the
            // :insensitive pseudo-class to :disabled after 3.18.
            substitutions.Define("disabled",    new()
                                                {
                                                    new (new GtkVersion(3, 18), "insensitive"),
                                                    new (null, "disabled")
                                                });
            
            // Each widget gets one font-size class and one colour class; the colour classes match
            // the rules in ColourCss, so their hover and disabled variants follow the widget's
            // state.
            var themeProvider = new ThemeCssProvider(GlobalCss, substitutions);
            themeProvider.ThemeWidget(_titleLabel,          ["velbebex_medium_font_size",      "title_label_colour"], false);
            themeProvider.ThemeWidget(_timebaseText,        ["velbebex_large_font_size", "editablefield_label_colour"], false);
            themeProvider.ThemeWidget(_numberSamplesLabel,  ["velbebex_extra_small_font_size",      "title_label_colour"], false);
            themeProvider.ThemeWidget(_sampleRateLabel,     ["velbebex_extra_small_font_size",      "title_label_colour"], false);
            themeProvider.ThemeWidget(_samplesValueLabel,   ["velbebex_extra_small_font_size", "editablefield_label_colour"], false);
            themeProvider.ThemeWidget(_sampleRateValueLabel,["velbebex_extra_small_font_size", "editablefield_label_colour"], false);
            themeProvider.ThemeWidget(_numberBinsLabel,     ["velbebex_extra_small_font_size",      "title_label_colour"], false);
            themeProvider.ThemeWidget(_numberBinsValueLabel,["velbebex_extra_small_font_size", "editablefield_label_colour"], false);
            _disposables.Add(themeProvider);
        }

        /// <summary>
        /// ColourCss is a verbatim string with no interpolation, so its double braces reach
        /// ThemeCssProvider unchanged as placeholders; FontWeightCss is interpolated, so its {{ and
        /// }} become the single braces of CSS blocks.
        /// </summary>
        private static string GlobalCss => $@"{ColourCss}{FontWeightCss()}";

        private static string ColourCss => @"
.title_label_colour {
  color: {{UpDownGroupContainerEnabledTitleColor}};
}

.title_label_colour:{{$disabled}} {
  color: {{UpDownGroupContainerDisabledTitleColor}};
}

.editablefield_label_colour {
  color: {{UpDownGroupContainerEnabledForegroundColor}};
}

.editablefield_label_colour:{{$disabled}} {
  color: {{UpDownGroupContainerDisabledForegroundColor}};
}

.editablefield_label_colour:hover {
  color: {{UpDownGroupContainerHoverForegroundColor}};
}";

        /// <summary>
        /// Produces one rule for each weight the SampleMode binding uses, giving .normal_weight and
        /// .bold_weight.
        /// </summary>
        private static string FontWeightCss() => $@"
.{PangoWeightToCssClass(Pango.Weight.Normal)} {{
  font-weight: Normal;
}}

.{PangoWeightToCssClass(Pango.Weight.Bold)} {{
  font-weight: Bold;
}}";
        
        /// <summary>
        /// Lower-cases the enum name and appends _weight, so Pango.Weight.Bold gives bold_weight;
        /// ClearFontWeight relies on the same mapping to find the classes it removes.
        /// </summary>
        private static string PangoWeightToCssClass(Pango.Weight weight)
            => $"{weight.ToString().ToLower()}_weight";

        private void BindBindings()
        {
            _buttonBackgroundBox.ButtonReleaseEvent += OnBgBoxButtonRelease;
            _buttonBackgroundBox.EnterNotifyEvent   += OnBgBoxEnter;
            _buttonBackgroundBox.LeaveNotifyEvent   += OnBgBoxLeave;
            // The title is rebuilt through GetTitleText whenever TitleResourceId changes.
            _disposables.Add(_titleLabel                .Localize(() => _titleLabel.Text, _vm, new Expression<Func<object>>[] { () => _vm.TitleResourceId }, GetTitleText));
            _disposables.Add(_numberBinsLabel           .Localize("Spectrum.NumberOfBinsShort"));
            // The texts set by hand below are not Localize bindings, so a culture change has to
            // refresh them through UpdateDisplayValue.
            _disposables.Add(_localizer.CultureChanged.Subscribe(_ => UpdateDisplayValue()));
            _disposables.Add(_numberSamplesLabel        .Localize("PropertiesSheet.NumSamplesLabel"));
            _disposables.Add(_vm.AttachMethodUp(() => _vm.BinsNumber,          binsNumber       => _numberBinsValueLabel.Text = $"{binsNumber}"));
            
            _disposables.Add(_vm.AttachMethodUp(() => _vm.DisplayValue,        value            => UpdateTimebaseText(value)));
            _disposables.Add(_vm.AttachMethodUp(() => _vm.FilteredNumSamples,  _  => UpdateSampleValueText()));
            // The handler ignores its argument and reads IsPanelOpen from the view model again.
            _disposables.Add(_vm.AttachMethodUp(() => _vm.IsPanelOpen,      isPanelOpen    => _upDownGroup.SetSelectedState(_vm.IsPanelOpen)));
            _disposables.Add(_vm.AttachMethodUp(() => _vm.IsUsingEts,       isEts          => UpdateSampleRateLabel()));
            _disposables.Add(_vm.AttachMethodUp(() => _vm.SampleQuantity,   _ => UpdateSampleValueText()));
            _disposables.Add(_vm.AttachMethodUp(() => _vm.SampleRate,  smp        => UpdateSamplingRateText(smp)));
            _disposables.Add(_vm.AttachMethodUp(() => _vm.ScopeIsSelected,  scopeSelected  => ShowWidgets(scopeSelected)));
            // The whole toolbar's Sensitive follows IsEnabled, and that state is what selects the
            // disabled colour rules.
            _disposables.Add(this.AttachPropertyUp(_vm, () => Sensitive,  () => _vm.IsEnabled));
            // Bolds the value that matches the mode: Time bolds the sample rate value, Sample
            // bolds the sample count, and any other mode leaves both normal.
            _disposables.Add(_vm.AttachMethodUp(() => _vm.SampleMode,      mode     =>
            {
                ApplyFontWeightToWidget(_sampleRateValueLabel, mode == SampleMode.Time ? Pango.Weight.Bold : Pango.Weight.Normal);
                ApplyFontWeightToWidget(_samplesValueLabel, mode == SampleMode.Sample ? Pango.Weight.Bold : Pango.Weight.Normal);
            }));
        }

        /// <summary>
        /// True shows the sample count pair and hides the bin count pair, and false does the
        /// reverse, so exactly one pair is visible; ShowAll then redisplays the rest of the
        /// toolbar.
        /// </summary>
        private void ShowWidgets(bool show)
        {
            if (show)
            {
                _numberSamplesLabel.ShowAndEnableShowAll();
                _samplesValueLabel.ShowAndEnableShowAll();
                _numberBinsLabel.HideAndDisableShowAll();
                _numberBinsValueLabel.HideAndDisableShowAll();
            }
            else
            {
                _numberSamplesLabel.HideAndDisableShowAll();
                _samplesValueLabel.HideAndDisableShowAll();
                _numberBinsLabel.ShowAndEnableShowAll();
                _numberBinsValueLabel.ShowAndEnableShowAll();
            }
            ShowAll();
        }

        /// <summary>
        /// Recomputes every hand-localized text from the current view-model values; the timebase is
        /// taken from Current here, whereas DisplayValue changes pass their own value.
        /// </summary>
        private void UpdateDisplayValue()
        {
            UpdateSampleRateLabel();
            UpdateSamplingRateText(_vm.SampleRate);
            UpdateTimebaseText(_vm.Current);
            UpdateSampleValueText(_vm.SampleQuantity, _vm.FilteredNumSamples);
        }

        private void UpdateSampleValueText()
        {
            UpdateSampleValueText(_vm.SampleQuantity, _vm.FilteredNumSamples);
        }

        private void UpdateSampleValueText(int sampleQuantity, int filteredNumSamples)
        {
            _samplesValueLabel.Text = SamplesHelper.GetSamplesString(sampleQuantity, filteredNumSamples);
        }

        private void UpdateSamplingRateText(Velbebex.Common.Types.Engineering.EngineeringNumber obj)
        {
            // When ToApproximateResourceString returns null, the CommonTerms.Empty key is used
            // instead, so the label still receives a localized text.
            _sampleRateValueLabel.Text = _localizer.GetString(obj.ToApproximateResourceString(2) ??
                                                              "CommonTerms.Empty");
        }

        private void UpdateSampleRateLabel()
        {
            var text = _localizer.GetString(_vm.IsUsingEts ? "PropertiesSheet.EtsRateLabel" : "PropertiesSheet.SampleRateLabel");
            _sampleRateLabel.Text = text;
        }
        /// <summary>
        /// Any existing weight class is removed first, so a label never carries both normal_weight
        /// and bold_weight.
        /// </summary>
        private void ApplyFontWeightToWidget(Widget widget, Pango.Weight weight)
        {
            ClearFontWeight(widget);
            widget.StyleContext.AddClass(PangoWeightToCssClass(weight));
        }
        private void ClearFontWeight(Widget widget)
        {
            // Builds the class name for every Pango.Weight value, not just the two that have CSS
            // rules, and removes each one present on the widget.
            var weights = Enum.GetValues(typeof(Pango.Weight)).Cast<Pango.Weight>().Select(PangoWeightToCssClass);

            foreach (var weightClass in widget.StyleContext.ListClasses().Where(weights.Contains))
            {
                widget.StyleContext.RemoveClass(weightClass);
            }
        }

        private void OnBgBoxLeave(object sender, LeaveNotifyEventArgs args)
        {
            // Resets the three widgets that were set to Prelight on enter; the bin value label is
            // not part of either handler.
            _timebaseText.StyleContext.State       = StateFlags.Normal;
            _sampleRateValueLabel.StyleContext.State      = StateFlags.Normal;
            _samplesValueLabel.StyleContext.State  = StateFlags.Normal;
        }

        private void OnBgBoxEnter(object sender, EnterNotifyEventArgs args)
        {
            // GTK CSS matches Prelight with :hover, so entering anywhere on the background box
            // lights the hover colour on all three widgets, not just the one under the pointer.
            _timebaseText.StyleContext.State      = StateFlags.Prelight;
            _sampleRateValueLabel.StyleContext.State      = StateFlags.Prelight;
            _samplesValueLabel.StyleContext.State  = StateFlags.Prelight;
        }
 
        private void OnBgBoxButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            // Only button 1, the primary button, opens the panel; any other button returns without
            // action.
            if (args.Event.Button != 1)
            {
                return;
            }

            // The command is executed with a null parameter.
            _vm.ShowPanel.Execute(null);
        }

        /// <summary>
        /// Dispose of the view
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The handlers are unhooked before the composite is disposed, and everything that
            // Initialise and BindBindings added to _disposables is released here.
            if (disposing)
            {
                _buttonBackgroundBox.ButtonReleaseEvent -= OnBgBoxButtonRelease;
                _buttonBackgroundBox.EnterNotifyEvent -= OnBgBoxEnter;
                _buttonBackgroundBox.LeaveNotifyEvent -= OnBgBoxLeave;
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void UpdateTimebaseText(Velbebex.Common.Types.Engineering.EngineeringNumber value)
        {
            // A null value leaves the previous timebase text in place.
            if(value != null)
                _timebaseText.ContentText = _localizer.GetString(value.ToResourceString());
        }

        private string GetTitleText(object[] values)
        {
            // The values argument is not used; the text comes from the view model's current
            // TitleResourceId.
            return "\\{}" + _localizer.GetString(_vm.TitleResourceId);
        }
    }
}
