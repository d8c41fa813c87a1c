using System;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Rulers.Base
{
    /// <summary>Base of the phase ruler options: they read and write the rulers model and are enabled with the phase rulers.</summary>
    public abstract class PhaseRulersOptionViewModelBase : ViewModelBase
    {
        protected PhaseRulersOptionViewModelBase(RulersModel model)
        {
            Model = model;
            Model.Changed += OnModelChanged;
        }

        protected RulersModel Model { get; }

        public virtual bool IsEnabled => Model.PhaseRulersEnabled;

        protected void Changed() => Model.RaiseChanged();

        private void OnModelChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Model.Changed -= OnModelChanged;
            base.Dispose(disposing);
        }
    }
}
