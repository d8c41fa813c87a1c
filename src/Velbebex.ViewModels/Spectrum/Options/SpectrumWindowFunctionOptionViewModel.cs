/*
 * Presents every WindowFunction enum value as a fixed autocomplete list and keeps the selection
 * and the model's Window in step in both directions. Picking an item writes the model and raises
 * Changed, and a model change reselects the matching item.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>The FFT window function, picked from the list of standard windows.</summary>
    public class SpectrumWindowFunctionOptionViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly SpectrumSettingsModel _model;

        public SpectrumWindowFunctionOptionViewModel(SpectrumSettingsModel model)
        {
            _model = model;
            SetItems(Enum.GetValues(typeof(WindowFunction)).Cast<WindowFunction>()
                .Select(w => new AutoCompleteListBoxListItem(w.ToString(), w)));
            SelectByName(_model.Window.ToString());
            _model.Changed += OnModelChanged;
        }

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            // Comparing with the current window breaks the loop: OnModelChanged reselects, which
            // calls back here, and only a real difference writes the model and raises Changed
            // again.
            if (item?.Tag is WindowFunction window && window != _model.Window)
            {
                _model.Window = window;
                _model.RaiseChanged();
            }
        }

        /// <summary>
        /// The list is fixed to the enum, so the user can neither add nor delete entries.
        /// </summary>
        protected override bool CanAddItem(string name) => false;

        protected override bool CanDeleteItem(AutoCompleteListBoxListItem item) => false;

        private void OnModelChanged(object sender, EventArgs e)
        {
            // Returning when the selection already matches avoids reselecting after this view
            // model's own write.
            if (SelectedItem?.Tag is WindowFunction w && w == _model.Window) return;
            SelectByName(_model.Window.ToString());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnModelChanged;
            base.Dispose(disposing);
        }
    }
}
