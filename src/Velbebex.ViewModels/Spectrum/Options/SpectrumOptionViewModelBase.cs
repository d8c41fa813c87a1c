/*
 * Gives each spectrum option the shared settings model and ties it to that model's Changed event,
 * so a change made through one option makes every option re-read all its properties through
 * Invalidate.
 */
using System;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>Base of the spectrum options: they read and write the shared spectrum settings.</summary>
    public abstract class SpectrumOptionViewModelBase : ViewModelBase
    {
        protected SpectrumOptionViewModelBase(SpectrumSettingsModel model)
        {
            Model = model;
            Model.Changed += OnModelChanged;
        }

        protected SpectrumSettingsModel Model { get; }

        private void OnModelChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            // Without this, the model's event would keep a reference to this view model after it
            // is disposed.
            if (disposing) Model.Changed -= OnModelChanged;
            base.Dispose(disposing);
        }
    }
}
