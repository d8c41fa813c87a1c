/*
 * Shows one bordered language button per entry in the view model's LanguageList, stacked in an
 * inner box that is added to this view with fixed margins. CreateLanguageView first empties that
 * inner box and clears the composite disposable before creating the buttons. In Rx, clearing a
 * composite disposable disposes everything it held. The preferred width is overridden so the
 * natural width stays at 192 whatever the buttons ask for.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using Gtk;

using Velbebex.Common;
using Velbebex.Common.Types;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Settings;

namespace GarraRioViews
{
    internal sealed class LanguageSettingsView : VBox
    {
        #region Fields(s)

        private const int _languageSelectorMargin = 10;

        private const int _languageSelectorMarginLeft = 9;

        private const int _stateHeight = 22;

        private readonly SettingsLanguageViewModel _vm;

        private VBox _metaGroup;

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        #endregion

        #region Construction

        public LanguageSettingsView(SettingsLanguageViewModel vm)
        {
            _vm = vm;

            Initialize();
        }

        #endregion

        #region Initialization

        private void Initialize()
        {
            MarginTop = _languageSelectorMargin;
            MarginLeft = _languageSelectorMarginLeft;
            MarginBottom = _languageSelectorMargin;

            Valign = Align.Fill;
            Halign = Align.Fill;

            _metaGroup = new VBox();
            CreateLanguageView();

            Add(_metaGroup);
        }

        #endregion

        #region Language Views

        private void CreateLanguageView()
        {
            // Removes every existing button so a repeat call does not stack duplicates.
            foreach (var child in _metaGroup.Children.ToArray())
            {
                _metaGroup.Remove(child);
            }
            // Clear disposes the buttons from the previous build and empties the collection, so it
            // can collect the new ones.
            _compositeDisposable.Clear();

            foreach (var l in _vm.LanguageList)
            {
                // The key embeds the list entry, so an entry Fr yields Toolbars.LanguageFrText.
                var languageSelector = new LanguageButton(_vm, l, $"Toolbars.Language{l}Text")
                {
                    HeightRequest = _stateHeight,
                    BorderWidth = 1,
                    Valign = Align.Fill,
                    Halign = Align.Fill
                };
                languageSelector.AddBorder();
                _metaGroup.PackStart(languageSelector, false, false, 1);
                _compositeDisposable.Add(languageSelector);
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Minimum width follows WidthRequest (0 while it is unset, -1 in GTK); natural width is fixed at
        /// 192.
        /// </summary>
        protected override void OnGetPreferredWidth(out int minimumWidth, out int naturalWidth)
        {
            minimumWidth = System.Math.Max(WidthRequest, 0);
            naturalWidth = 192;
        }
        #endregion
        #region Cleanup

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The inner box is disposed explicitly because it is not in the composite
                // disposable; the buttons are.
                _metaGroup.Dispose();

                _compositeDisposable.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
