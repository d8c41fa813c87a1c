/*
 * Builds the settings widgets for picking a language and for choosing how property panels behave
 * and where they sit, all bound to view models. LanguageButton writes its language code into the
 * shared language view model when released. Every button bound to that view model then re-checks
 * whether it matches the current language and updates its highlight. The two panel classes differ
 * only in the view model, key names and bound properties: each stacks a themed title over a
 * MultiStateListRow. Everything a widget creates goes into its own CompositeDisposable, which is
 * released when GTK disposes the widget.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Cairo;
using Gdk;
using Gtk;
using Pango;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using GarraRio.GTK.Helpers;
using GarraRio.GTK.Helpers.Extensions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.Settings;
using static GarraRio.GTK.Controls.GridButton;
using GarraRio.GTK.Helpers.Converters;
using Velbebex.MVVM.Base;
using Window = Gtk.Window;

namespace GarraRioViews
{
    /// <summary>
    /// A selectable grid button for one language. It is highlighted while the view model's
    /// CurrentLanguage equals its LanguageCode.
    /// </summary>
    internal sealed class LanguageButton : GridButton
    {
        private readonly SettingsLanguageViewModel viewModel;
        /// <summary>
        /// Initial capacity 2 matches the two items added in the constructor: the label and its
        /// localization binding.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable(2);
        private string languageCode;

        internal LanguageButton(SettingsLanguageViewModel viewModel, string languageCode, string resourceKey)
        {
            this.viewModel = viewModel;
            // LanguageCode must be set before UpdateSelection below, which compares it with
            // CurrentLanguage.
            this.LanguageCode = languageCode;
            // The subscription goes into the base class's Disposable rather than the local set,
            // and UpdateSelection checks that same object before doing anything.
            this.Disposable.Add(this.viewModel.AttachMethodUp((Expression<Func<string>>)(() => this.viewModel.CurrentLanguage), new Action<string>(this.OnCurrentLanguageChanged)));
            // Sets the starting highlight. For example, if CurrentLanguage is "de" and this
            // button's code is "de", it starts selected.
            this.UpdateSelection();
            Label child = new Label()
            {
                LineWrap = true,
                LineWrapMode = Pango.WrapMode.Word,
                Justify = Justification.Center
            };
            this.disposables.Add(child);
            this.disposables.Add(child.Localize(resourceKey));
            this.Add((Widget)child);
        }

        internal string LanguageCode
        {
            get => this.languageCode;
            private set => this.languageCode = value;
        }

        /// <summary>
        /// Runs both at construction and on every CurrentLanguage change. It returns early once the
        /// base Disposable is disposed, so late notifications do not touch a torn-down widget.
        /// </summary>
        private void UpdateSelection()
        {
            if (this.Disposable.IsDisposed)
                return;
            bool isSelected = this.viewModel.CurrentLanguage == this.LanguageCode;
            this.SelectionChanged(isSelected, false);
        }

        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            // Setting the view model property comes before the base handler. The change flows back
            // through the constructor's subscription, so this button and any others bound to the
            // same view model re-evaluate their selection.
            this.viewModel.CurrentLanguage = this.LanguageCode;
            return base.OnButtonReleaseEvent(evnt);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.disposables.Dispose();
            base.Dispose(disposing);
        }

        private void OnCurrentLanguageChanged(string language) => this.UpdateSelection();
    }

    /// <summary>
    /// Stacks a themed heading above a multi-state row bound to PanelsBehaviour, with its choices
    /// taken from PanelsBehaviours.
    /// </summary>
    internal sealed class PanelBehaviourPanel : VBox
    {
        private readonly PanelBehaviourViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private MultiStateListRow<PanelBehaviourViewModel> behaviourRow;

        public PanelBehaviourPanel(PanelBehaviourViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.BuildLayout();
        }

        private void BuildLayout()
        {
            Label child = new Label()
            {
                Halign = Align.Start
            };
            this.disposables.Add(child);
            this.disposables.Add(child.Localize("Toolbars.Settings.Preferences.PropertiesSheetBehaviour"));
            VariableSubstitutionEngine substitutionEngine = new VariableSubstitutionEngine();
            // Defines $disabled for the stylesheet below: one mapping tied to GTK 3.18 gives
            // "insensitive", and one with no version gives "disabled". The stylesheet's
            // {{$disabled}} pseudo-class is filled from these.
            substitutionEngine.Define("disabled", new List<VariableMapping>()
            {
                new VariableMapping(new GtkVersion(3U, 18U), "insensitive"),
                new VariableMapping(new GtkVersion?(), "disabled")
            });
            // The {{...}} names are theme colour variables filled in by the provider. The provider
            // is kept in disposables so its styling lives as long as this panel.
            ThemeCssProvider themeProvider = new ThemeCssProvider("\r\n.title_label_colour {\r\n  color: {{MainWindowForegroundColor}};\r\n}\r\n\r\n.content_label_colour {\r\n  color: {{UpDownGroupContainerEnabledForegroundColor}};\r\n}\r\n\r\n.content_label_colour:{{$disabled}} {\r\n  color: {{UpDownGroupContainerDisabledForegroundColor}};\r\n}\r\n", substitutionEngine);
            this.disposables.Add(themeProvider);
            // Only the medium font size and title colour classes are applied, and only to the
            // heading.
            themeProvider.ThemeWidget((Widget)child, (IEnumerable<string>)new List<string>()
            {
        "velbebex_medium_font_size",
        "title_label_colour"
            });
            // The last argument is a key pattern with a {0} slot, which the row fills to find each
            // choice's localized text.
            this.behaviourRow = new MultiStateListRow<PanelBehaviourViewModel>(this.viewModel, (Expression<Func<PanelBehaviourViewModel, string>>)(vm => vm.PanelsBehaviour), (Expression<Func<PanelBehaviourViewModel, ObservableCollection<string>>>)(vm => vm.PanelsBehaviours), "Toolbars.Settings.Preferences.Behaviour{0}")
            {
                Halign = Align.Start,
                Hexpand = false,
                Valign = Align.Start,
                RowHeight = 22,
                WidthRequest = 190,
                MarginTop = 5,
                MarginBottom = 15
            };
            this.disposables.Add((IDisposable)this.behaviourRow);
            this.PackStart((Widget)child, true, true, 0U);
            this.PackStart((Widget)this.behaviourRow, true, true, 0U);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.disposables.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Same layout as PanelBehaviourPanel, but the row is bound to PanelsPosition with choices from
    /// PanelsPositions.
    /// </summary>
    internal sealed class PanelLayoutPanel : VBox
    {
        private readonly PanelLayoutViewModel viewModel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private MultiStateListRow<PanelLayoutViewModel> positionRow;

        public PanelLayoutPanel(PanelLayoutViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.BuildLayout();
        }

        private void BuildLayout()
        {
            Label child = new Label()
            {
                Halign = Align.Start
            };
            this.disposables.Add(child);
            this.disposables.Add(child.Localize("Toolbars.Settings.Preferences.PropertiesSheetPosition"));
            VariableSubstitutionEngine substitutionEngine = new VariableSubstitutionEngine();
            substitutionEngine.Define("disabled", new List<VariableMapping>()
            {
                new VariableMapping(new GtkVersion(3U, 18U), "insensitive"),
                new VariableMapping(new GtkVersion?(), "disabled")
            });
            ThemeCssProvider themeProvider = new ThemeCssProvider("\r\n.title_label_colour {\r\n  color: {{MainWindowForegroundColor}};\r\n}\r\n\r\n.content_label_colour {\r\n  color: {{UpDownGroupContainerEnabledForegroundColor}};\r\n}\r\n\r\n.content_label_colour:{{$disabled}} {\r\n  color: {{UpDownGroupContainerDisabledForegroundColor}};\r\n}\r\n", substitutionEngine);
            this.disposables.Add(themeProvider);
            themeProvider.ThemeWidget((Widget)child, (IEnumerable<string>)new List<string>()
            {
        "velbebex_medium_font_size",
        "title_label_colour"
            });
            // The key pattern's {0} slot is filled by the row for each position choice.
            this.positionRow = new MultiStateListRow<PanelLayoutViewModel>(this.viewModel, (Expression<Func<PanelLayoutViewModel, string>>)(vm => vm.PanelsPosition), (Expression<Func<PanelLayoutViewModel, ObservableCollection<string>>>)(vm => vm.PanelsPositions), "Toolbars.Settings.Preferences.Position{0}")
            {
                Halign = Align.Start,
                Hexpand = false,
                Valign = Align.Start,
                RowHeight = 22,
                WidthRequest = 190,
                MarginTop = 5,
                MarginBottom = 15
            };
            this.disposables.Add((IDisposable)this.positionRow);
            this.PackStart((Widget)child, true, true, 0U);
            this.PackStart((Widget)this.positionRow, true, true, 0U);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.disposables.Dispose();
            base.Dispose(disposing);
        }
    }
}
