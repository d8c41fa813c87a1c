/*
 * Shows a view model's timebase choices as a GTK grid of value buttons, grouped by engineering
 * magnitude with a heading and divider per group, above three sub-views built through the view
 * locator. The constructor builds the fixed layout, attaches handlers for Choices and
 * ScopeIsSelected, then asks the view model to refresh. Each Choices change rebuilds the magnitude
 * grid. Clicking a button writes its number to Current, and property-change subscriptions move the
 * selected style and update sensitivity. Providers, sub-views, buttons and subscriptions all go
 * into one CompositeDisposable that Dispose releases.
 */
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Common.Types.Engineering;
using Velbebex.ViewModels.Timebase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;

namespace GarraRioViews
{
    internal sealed class TimebaseCollectionConfigView : Grid
    {
        /// <summary>
        /// Placeholders in double braces are filled by ThemeCssProvider; $disabled is resolved per
        /// GTK version by the substitution engine built in BuildLayout. Buttons always carry
        /// ttpv_normal, and the current choice also gets ttpv_selected.
        /// </summary>
        private const string ButtonCss = "\r\n@define-color buttonForegroundColor {{ButtonNormalForegroundColor}};\r\n@define-color buttonHoverForegroundColor {{MultiStateHoverForegroundColor}};\r\n@define-color buttonHoverBackgroundColor {{MultiStateHoverBackgroundColor}};\r\n@define-color buttonSelectedForegroundColor {{MultiStateSelectedForegroundColor}};\r\n@define-color buttonSelectedBackgroundColor {{MultiStateSelectedBackgroundColor}};\r\n@define-color buttonPressedForegroundColor {{MultiStatePressedForegroundColor}};\r\n@define-color buttonPressedBackgroundColor {{MultiStatePressedBackgroundColor}};\r\n@define-color buttonDisabledForegroundColor {{MultiStateDisabledForegroundColor}};\r\n@define-color buttonDisabledBackgroundColor {{MultiStateDisabledBackgroundColor}};\r\n@define-color unitTextColor {{MainWindowForegroundColor}};\r\n\r\n.ttpv_normal {\r\n  border-radius: {{$normalCornerRadius}};\r\n  background-color: transparent;\r\n  color: @buttonForegroundColor;\r\n  margin: 1px;\r\n  font-size: {{$mediumFont}};\r\n}\r\n\r\n.ttpv_selected,\r\n.ttpv_selected * {\r\n  background-color: @buttonSelectedBackgroundColor;\r\n  color: @buttonSelectedForegroundColor;\r\n  font-size: {{$mediumFont}};\r\n}\r\n\r\n.ttpv_normal:hover,\r\n.ttpv_normal:hover * {\r\n  background-color: @buttonHoverBackgroundColor;\r\n  color: @buttonHoverForegroundColor;\r\n}\r\n\r\n.ttpv_normal:active,\r\n.ttpv_normal:active * {\r\n  background-color: @buttonPressedBackgroundColor;\r\n  color: @buttonPressedForegroundColor;\r\n}\r\n\r\n.ttpv_normal:{{$disabled}},\r\n.ttpv_normal:{{$disabled}} * {\r\n  background-color: @buttonDisabledBackgroundColor;\r\n  color: @buttonDisabledForegroundColor;\r\n}\r\n\r\n.ttpv_unit {\r\n  color: @unitTextColor;\r\n  font-size: {{$mediumFont}};\r\n}\r\n";

        private const string DividerCss = "\r\n@define-color timebase_divider_color {{SeparatorColor}};\r\n\r\n@define-color timebase_heading_label {{MainWindowForegroundColor}};\r\n\r\n.timebase_divider {\r\n  border-top: 1px solid @timebase_divider_color;\r\n}\r\n\r\n.timebase_heading {\r\n  color: @timebase_heading_label;\r\n  font-size: {{$mediumFont}};\r\n}\r\n";

        private readonly IViewLocator viewLocator;

        private readonly TimebaseCollectionConfigViewModel viewModel;

        /// <summary>
        /// Owns everything this view creates or subscribes to, so one Dispose call releases it all.
        /// </summary>
        private readonly CompositeDisposable disposables;

        /// <summary>
        /// Cleared and refilled on every Choices change; nothing else in this view is rebuilt.
        /// </summary>
        private Grid magnitudesGrid;

        private ThemeCssProvider buttonStyles;

        /// <summary>
        /// The button whose widget tree currently carries ttpv_selected, so the class can be
        /// stripped when the selection moves; null until a button matches Current.
        /// </summary>
        private FixedButton selectedButton;

        private Widget zoomOptionView;

        private Widget timebaseSettingsView;

        private Widget spectrumSettingsView;

        public TimebaseCollectionConfigView(TimebaseCollectionConfigViewModel model)
        {
            viewModel = model;
            disposables = new CompositeDisposable();
            viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
            BuildLayout();
            BindViewModel();
            // Called only after BindViewModel so the Choices and ScopeIsSelected handlers are
            // already attached when the view model refreshes.
            viewModel.Invalidate();
        }

        private void BuildLayout()
        {
            VariableSubstitutionEngine substitutions = new VariableSubstitutionEngine();
            // GTK up to 3.18 names the state pseudo-class :insensitive and later versions use
            // :disabled, so the selector in ButtonCss takes its text from this mapping.
            substitutions.Define("disabled", new List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3u, 18u, default(uint?)), "insensitive"),
                new VariableMapping(default(GtkVersion?), "disabled"),
            });
            buttonStyles = new ThemeCssProvider(ButtonCss, substitutions);
            disposables.Add(buttonStyles);
            base.MarginTop = 10;
            base.MarginLeft = 9;
            base.MarginRight = 0;
            base.MarginBottom = 10;
            base.RowHomogeneous = false;
            base.ColumnHomogeneous = false;
            base.Hexpand = true;
            base.Halign = Align.Fill;
            magnitudesGrid = new Grid
            {
                RowHomogeneous = false,
                ColumnHomogeneous = false,
                Hexpand = true,
                Halign = Align.Fill,
            };
            zoomOptionView = (this.viewLocator.CreateView(viewModel.SpectrumDisplayZoomOptionVm.GetType(), new object[] {viewModel.SpectrumDisplayZoomOptionVm}) as Widget);
            disposables.Add(zoomOptionView);
            timebaseSettingsView = (this.viewLocator.CreateView(viewModel.TimebaseCurrentSettingsInfoVm.GetType(), new object[] {viewModel.TimebaseCurrentSettingsInfoVm}) as Widget);
            timebaseSettingsView.MarginTop = 15;
            disposables.Add(timebaseSettingsView);
            spectrumSettingsView = (this.viewLocator.CreateView(viewModel.SpectrumCurrentSettingsInfoVm.GetType(), new object[] {viewModel.SpectrumCurrentSettingsInfoVm}) as Widget);
            spectrumSettingsView.MarginTop = 15;
            disposables.Add(spectrumSettingsView);
            base.Attach(magnitudesGrid, 0, 0, 1, 1);
            // The zoom view and the timebase settings view share row 1; OnScopeIsSelectedChanged
            // never shows both at once.
            base.Attach(zoomOptionView, 0, 1, 1, 1);
            base.Attach(timebaseSettingsView, 0, 1, 1, 1);
            base.Attach(spectrumSettingsView, 0, 2, 1, 1);
        }

        private void BindViewModel()
        {
            // Casts to the base type so the expression names the Choices and ScopeIsSelected
            // properties declared there.
            disposables.Add(viewModel.AttachMethodUp((() => ((TimebaseViewModelBase)viewModel).Choices), new Action<IList<EngineeringNumber>>(OnChoicesChanged)));
            disposables.Add(viewModel.AttachMethodUp((() => ((TimebaseViewModelBase)viewModel).ScopeIsSelected), new Action<bool>(OnScopeIsSelectedChanged)));
        }

        private void OnChoicesChanged(IList<EngineeringNumber> choices)
        {
            Grid gridContainer = magnitudesGrid;
            // Rebuilds from scratch: old headings, value grids and dividers are removed before new
            // ones are attached.
            foreach (Widget child in gridContainer.Children)
            {
                gridContainer.Remove(child);
            }
            ThemedCssProvider themeProvider = new ThemedCssProvider();
            disposables.Add(themeProvider);
            ThemeCssProvider themeFormat = new ThemeCssProvider(DividerCss, null);
            disposables.Add(themeFormat);
            int index = 0;
            // GroupBy keeps groups in order of first appearance, so headings follow the order in
            // which each magnitude first occurs in Choices, and one representative number per
            // magnitude is kept for its unit text.
            EngineeringNumber[] distinctMagnitudes = (from x in ((TimebaseViewModelBase)viewModel).Choices
                group x by x.EngineeringMagnitude into x
                select x.First()).ToArray();
            for (int i = 0; i < distinctMagnitudes.Length; i++)
            {
                EngineeringNumber magnitude = distinctMagnitudes[i];
                Label unitLabel = new Label
                {
                    MarginBottom = 5,
                    Halign = Align.Start,
                };
                disposables.Add(unitLabel.Localize(magnitude.GetUnitResourceString(), false));
                themeFormat.ThemeWidget(unitLabel, "timebase_heading", false);
                Grid valueGrid = new Grid
                {
                    ColumnHomogeneous = true,
                };
                // Only the choices whose magnitude matches this group's magnitude become buttons
                // in this group's value grid.
                this.PopulateValueGrid(valueGrid, choices.Where(((EngineeringNumber x) => x.EngineeringMagnitude == magnitude.EngineeringMagnitude)));
                // Each group takes three rows: heading, value grid, divider. The group at index 1
                // uses rows 3, 4 and 5.
                int goodHeadingY = index * 3;
                int goodValueGridY = goodHeadingY + 1;
                int dividerY = goodHeadingY + 2;
                gridContainer.Attach(unitLabel, 0, goodHeadingY, 1, 1);
                gridContainer.Attach(valueGrid, 0, goodValueGridY, 1, 1);
                Box divider = new Box(Orientation.Horizontal, 0)
                {
                    Halign = Align.Fill,
                    Hexpand = true,
                    HeightRequest = 0,
                    MarginTop = 10,
                    MarginBottom = 5,
                };
                // HeightRequest 0 leaves only the themed top border visible, so the box draws as a
                // thin line.
                themeFormat.ThemeWidget(divider, "timebase_divider", false);
                gridContainer.Attach(divider, 0, dividerY, 1, 1);
                index++;
            }
            // New children start hidden in GTK, so ShowAll makes the rebuilt groups visible.
            base.ShowAll();
        }

        private void PopulateValueGrid(Grid grid, IEnumerable<EngineeringNumber> numbers)
        {
            Grid container = grid;
            foreach (Widget child in container.Children)
            {
                container.Remove(child);
            }
            List<EngineeringNumber> items = numbers.ToList();
            // The returned count is used as a leading offset: that many empty HBoxes take the
            // first cells of row 0, and every button is shifted by it.
            int i_31Index = items.Return125Index();
            if (i_31Index > 0)
            {
                for (int i = 0; i < i_31Index; i++)
                {
                    grid.Attach(new HBox(), i, 0, 1, 1);
                }
            }
            for (int i = 0; i < items.Count; i++)
            {
                // Stops adding buttons once the view model is disposed, so no new subscriptions
                // are made against it.
                if (((ViewModelBase)viewModel).IsDisposed)
                {
                    break;
                }
                // With an offset of 1, the item at index 3 gets position 4, which AddValueButton
                // places at column 1, row 1.
                this.AddValueButton(grid, items[i], i + i_31Index);
            }
        }

        private void AddValueButton(Grid grid, EngineeringNumber number, int position)
        {
            // Positions fill three columns left to right, then wrap: x is the row and num is the
            // column.
            int x = position / 3;
            int num = position % 3;
            // Shows only the mantissa with at most two decimals in the current culture, e.g. 2.5
            // shows as "2.5" and 5 as "5"; the unit is given by the group heading.
            FixedButton valueButton = new FixedButton(number.Mantissa.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture), true, true)
            {
                Hexpand = true,
                Sensitive = ((TimebaseViewModelBase)viewModel).IsAvailable,
                HeightRequest = 30,
            };
            disposables.Add(valueButton);
            this.BindButtonClick(valueButton, number);
            this.BindButtonStyle(valueButton, number);
            grid.Attach(valueButton, num, x, 1, 1);
        }

        private void BindButtonStyle(FixedButton button, EngineeringNumber number)
        {
            // A disposed view model gets no new subscription, and the button is left without its
            // theme classes.
            if (((ViewModelBase)viewModel).IsDisposed)
            {
                return;
            }
            List<string> properties = new List<string>
            {
                ExpressionExtensions.GetPropertyNameFromExpression((() => viewModel.Current)),
                ExpressionExtensions.GetPropertyNameFromExpression((() => ((TimebaseViewModelBase)viewModel).IsAvailable))
            };
            // Reacts only to Current and IsAvailable changes and delivers them on the
            // synchronization context of the calling thread, so the widget updates run where the
            // view was built.
            IObservable<string> obs = ((ViewModelBase)viewModel).WhenPropertyChanged.Where(((string propertyName) => properties.Contains(propertyName))).ObserveOn(SynchronizationContext.Current);
            disposables.Add(obs.Subscribe(delegate(string propertyName)
            {
                button.Sensitive = ((TimebaseViewModelBase)viewModel).IsAvailable;
                // Every button has its own subscription, but only the one whose number equals
                // Current moves the selection; the others just refresh their sensitivity.
                if (!Equals(((TimebaseViewModelBase)viewModel).Current, number))
                {
                    return;
                }
                // Strips the class from the whole tree of the previously selected button before
                // marking this one, so only one button looks selected.
                RemoveClassRecursive(selectedButton, "ttpv_selected");
                buttonStyles.ApplyThemeToWidgetTree(button, new[] { "ttpv_selected" });
                selectedButton = button;
            }));
            List<string> list = new List<string>
            {
                "ttpv_normal"
            };
            // Sets the starting style, because the subscription above fires only on later property
            // changes.
            if (Equals(number, ((TimebaseViewModelBase)viewModel).Current))
            {
                list.Add("ttpv_selected");
                selectedButton = button;
            }
            buttonStyles.ApplyThemeToWidgetTree(button, list);
        }

        private void BindButtonClick(Button button, EngineeringNumber number)
        {
            // FromEventPattern attaches the Clicked handler on subscribe and detaches it when the
            // subscription in disposables is disposed.
            disposables.Add(Observable.FromEventPattern<EventHandler, EventArgs>(
                    handler => new EventHandler(handler.Invoke),
                    handler => button.Clicked += handler,
                    handler => button.Clicked -= handler)
                .Subscribe(delegate
                {
                    ((TimebaseViewModelBase)viewModel).Current = number;
                }));
        }

        private void OnScopeIsSelectedChanged(bool scopeIsSelected)
        {
            // When a scope is selected, only the timebase settings are shown; otherwise the zoom
            // option and spectrum settings are shown and the timebase settings are hidden.
            if (scopeIsSelected)
            {
                zoomOptionView?.HideAndDisableShowAll();
                spectrumSettingsView?.HideAndDisableShowAll();
                timebaseSettingsView?.ShowAndEnableShowAll();
            }
            else
            {
                zoomOptionView?.ShowAndEnableShowAll();
                spectrumSettingsView?.ShowAndEnableShowAll();
                timebaseSettingsView?.HideAndDisableShowAll();
            }
        }

        private static void RemoveClassRecursive(Widget widget, string cssClass)
        {
            // Null is accepted because selectedButton is null before any selection has been made.
            if (widget == null)
            {
                return;
            }
            if (widget.StyleContext.HasClass(cssClass))
            {
                widget.StyleContext.RemoveClass(cssClass);
            }
            if (!(widget is Container container))
            {
                return;
            }
            // AllChildren is walked so the class is also removed from the button's inner label
            // widgets, which ApplyThemeToWidgetTree styles too.
            foreach (Widget obj in container.AllChildren)
            {
                RemoveClassRecursive(obj, cssClass);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the managed path releases the collected resources; GTK teardown is then
                // left to the base Grid.
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
