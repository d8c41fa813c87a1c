/*
 * Keeps the properties sheet and the utility viewport grid in step with DeepMeasureModel.Enabled.
 * The constructor runs Update once, and every model Changed event runs it again. Update adds or
 * removes the single DeepMeasureGroupViewModel tile, then calls UpdateTable, which opens or closes
 * the results table. The table's viewport, header and content live in three fields that are set
 * and cleared together. Closing the table from its own header takes the same path backwards by
 * turning the model off.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;

namespace Velbebex.ViewModels.DeepMeasure
{
    /// <summary>
    /// Keeps the DeepMeasure tile of the properties sheet in step with the model: the tile is there
    /// while DeepMeasure is on (opened from its tool) and goes when it is turned off or deleted.
    /// While it is on, its per-cycle results table (the serial-decoding table) is a utility viewport
    /// under the graphs; closing that viewport turns DeepMeasure off.
    /// </summary>
    public sealed class DeepMeasureSheetPopulator : IDisposable
    {
        private readonly DeepMeasureModel _model;
        private readonly PropertiesSheetViewModel _sheet;
        /// <summary>
        /// Optional. When it is null or returns null, only the tile is managed and no table is
        /// shown.
        /// </summary>
        private readonly Func<UtilityViewportGridViewModel> _grid;
        private ViewportViewModel _table;
        private MemberHeaderViewModel _header;
        private SerialDecodingTableViewModel _content;

        public DeepMeasureSheetPopulator(DeepMeasureModel model, PropertiesSheetViewModel sheet, Func<UtilityViewportGridViewModel> grid = null)
        {
            _model = model;
            _sheet = sheet;
            _grid = grid;
            _model.Changed += OnChanged;
            Update();
        }

        private void OnChanged(object sender, EventArgs e) => Update();

        private void Update()
        {
            // Only the first tile is looked at, so repeated Changed events never add a second one.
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

            UpdateTable();
        }

        private void UpdateTable()
        {
            var grid = _grid?.Invoke();
            if (grid == null) return;
            if (_model.Enabled && _table == null)
            {
                // Uses the registered SerialDecodingModel when there is one; otherwise it creates
                // a new one for this table alone.
                var serial = VelbebexIoC.Default.IsRegistered<SerialDecodingModel>() ? VelbebexIoC.Default.Resolve<SerialDecodingModel>() : new SerialDecodingModel();
                _content = new SerialDecodingTableViewModel(serial, _model.Results);
                _header = new SerialDecodingTableMemberHeaderViewModel(new SerialDecodingTableMemberBodyViewModel(_content), _model.Name);
                _header.Closed += OnTableClosed;
                _table = grid.ShowUtility(_header);
            }
            else if (!_model.Enabled && _table != null)
            {
                // The fields are cleared and Closed is unhooked before CloseUtility. If closing
                // raises Closed, OnTableClosed therefore does not run and turn the model off a
                // second time.
                var table = _table;
                _table = null;
                _header.Closed -= OnTableClosed;
                _header = null;
                grid.CloseUtility(table);
                ReleaseContent();
            }
            else if (_header != null)
            {
                // While the table stays open, only the header's name follows the model's name.
                _header.Name = _model.Name;
            }
        }

        private void OnTableClosed(object sender, EventArgs e)
        {
            _table = null;
            _header.Closed -= OnTableClosed;
            _header = null;
            ReleaseContent();
            // Clearing the fields first means the Update this triggers finds no table and only
            // removes the tile.
            _model.Enabled = false;
            _model.RaiseChanged();
        }

        /// <summary>The closed table stops following the results.</summary>
        private void ReleaseContent()
        {
            _content?.Dispose();
            _content = null;
        }

        public void Dispose()
        {
            _model.Changed -= OnChanged;
        }
    }
}
