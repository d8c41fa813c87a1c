using System;
using System.Linq;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.MainWindow;

namespace Velbebex.ViewModels.DeepMeasure
{
    /// <summary>
    /// Keeps the DeepMeasure tile of the properties sheet in step with the model: the tile is there
    /// while DeepMeasure is on (opened from its tool) and goes when it is turned off or deleted.
    /// </summary>
    public sealed class DeepMeasureSheetPopulator : IDisposable
    {
        private readonly DeepMeasureModel _model;
        private readonly PropertiesSheetViewModel _sheet;

        public DeepMeasureSheetPopulator(DeepMeasureModel model, PropertiesSheetViewModel sheet)
        {
            _model = model;
            _sheet = sheet;
            _model.Changed += OnChanged;
            Update();
        }

        private void OnChanged(object sender, EventArgs e) => Update();

        private void Update()
        {
            var tile = _sheet.DeepMeasureList.OfType<DeepMeasureGroupViewModel>().FirstOrDefault();
            if (_model.Enabled && tile == null)
            {
                _sheet.DeepMeasureList.Add(new DeepMeasureGroupViewModel(_model));
            }
            else if (!_model.Enabled && tile != null)
            {
                _sheet.DeepMeasureList.Remove(tile);
                tile.Dispose();
            }
        }

        public void Dispose()
        {
            _model.Changed -= OnChanged;
        }
    }
}
