using System;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.VirtualChannels;

namespace Velbebex.ViewModels.DeepMeasure
{
    /// <summary>
    /// The DeepMeasure button in the channel bar: a virtual-channel group (the only one of its kind,
    /// index 0) with its name; a click opens the DeepMeasure panel.
    /// </summary>
    public class DeepMeasureGroupViewModel : VirtualChannelGroupViewModelBase
    {
        private readonly DeepMeasureModel _model;

        public DeepMeasureGroupViewModel(DeepMeasureModel model) : base(0, model.Name)
        {
            _model = model;
            _model.Changed += OnChanged;
        }

        protected override void OnShowPanel() => MoreToolsModel.Instance.TryOpen("DeepMeasure");

        private void OnChanged(object sender, EventArgs e) => VirtualChannelName = _model.Name;

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
