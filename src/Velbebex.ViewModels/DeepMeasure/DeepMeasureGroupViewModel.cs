using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.DeepMeasure
{
    /// <summary>The DeepMeasure button in the channel bar: its name; a click opens the DeepMeasure panel.</summary>
    public class DeepMeasureGroupViewModel : ViewModelBase
    {
        private readonly DeepMeasureModel _model;

        public DeepMeasureGroupViewModel(DeepMeasureModel model)
        {
            _model = model;
            ShowPanel = new RelayCommand(() => MoreToolsModel.Instance.TryOpen("DeepMeasure"));
            _model.Changed += OnChanged;
        }

        public string VirtualChannelName => _model.Name;

        public ICommand ShowPanel { get; }

        private void OnChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(VirtualChannelName));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
