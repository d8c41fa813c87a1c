/*
 * Mirrors the decoding model's decoder list into the window once on construction and again on
 * every change to that list. Tiles are rebuilt from scratch each time: every old decoder tile is
 * removed and disposed, then one new tile is made per decoder. Table viewports are diffed instead,
 * through a dictionary keyed on configuration: a decoder that stays keeps its open viewport, a
 * removed one has its viewport closed, and a new one gets a table shown. The sheet and the grid
 * may each be absent, and the tile or viewport part is then skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.SerialDecoding.Table;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding
{
    /// <summary>
    /// Keeps the serial decoding parts of the window in step with the decoders: one tile per
    /// decoder in the properties sheet, and one decoded-table viewport per decoder (shown when the
    /// decoder is added, removed with it).
    /// </summary>
    public sealed class SerialDecodingSheetPopulator : IDisposable
    {
        /// <summary>The first tile index; the sheet's other virtual channels use 0 and 100–499.</summary>
        public const int FirstDecoderIndex = 500;

        private readonly SerialDecodingModel _model;
        /// <summary>
        /// Never reset, so each rebuild hands out fresh indices: two decoders get 500 and 501, and
        /// the next rebuild gives them 502 and 503.
        /// </summary>
        private int _nextIndex = FirstDecoderIndex;
        private readonly PropertiesSheetViewModel _sheet;
        private readonly Func<UtilityViewportGridViewModel> _grid;
        private readonly Dictionary<SerialDecoderConfiguration, ViewportViewModel> _tables = new Dictionary<SerialDecoderConfiguration, ViewportViewModel>();

        public SerialDecodingSheetPopulator(SerialDecodingModel model, PropertiesSheetViewModel sheet, Func<UtilityViewportGridViewModel> grid)
        {
            _model = model;
            _sheet = sheet;
            _grid = grid;
            _model.Decoders.CollectionChanged += OnDecodersChanged;
            Rebuild();
        }

        private void OnDecodersChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        private void Rebuild()
        {
            if (_sheet != null)
            {
                // ToList copies the tiles first because the loop removes from the same list it
                // reads.
                var old = _sheet.SerialDecoderList.OfType<SerialDecoderGroupViewModel>().ToList();
                foreach (var tile in old)
                {
                    _sheet.SerialDecoderList.Remove(tile);
                    tile.Dispose();
                }

                foreach (var decoder in _model.Decoders)
                    _sheet.SerialDecoderList.Add(new SerialDecoderGroupViewModel(_model, decoder, _nextIndex++));
            }

            var grid = _grid?.Invoke();
            // Entries for decoders no longer in the model are dropped even without a grid, so the
            // dictionary only ever holds live decoders.
            foreach (var gone in _tables.Keys.Where(d => !_model.Decoders.Contains(d)).ToList())
            {
                grid?.CloseUtility(_tables[gone]);
                _tables.Remove(gone);
            }

            // Without a grid no tables are made; decoders missing a table get one on a later
            // rebuild where the grid is present.
            if (grid == null) return;
            foreach (var decoder in _model.Decoders.Where(d => !_tables.ContainsKey(d)).ToList())
            {
                var table = new SerialDecodingTableViewModel(_model, decoder);
                var header = new SerialDecodingTableMemberHeaderViewModel(new SerialDecodingTableMemberBodyViewModel(table), decoder.Name);
                // Keeps the viewport header's title in step with the decoder's name after a
                // rename.
                decoder.Changed += (s, e) => header.Name = decoder.Name;
                _tables[decoder] = grid.ShowUtility(header);
            }
        }

        public void Dispose()
        {
            _model.Decoders.CollectionChanged -= OnDecodersChanged;
        }
    }
}
