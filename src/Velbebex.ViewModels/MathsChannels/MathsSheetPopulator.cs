/*
 * Mirrors the active maths channels and the reference waveforms as tiles in the properties sheet's
 * two lists. OnChanged runs at construction and on every maths, reference or reference-collection
 * change. Each time, it removes and disposes tiles whose item has gone, then adds tiles for items
 * that have none. Dispose detaches the handlers but leaves existing tiles in the sheet.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.ReferenceWaveforms;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>
    /// Keeps the properties sheet in step with the maths channels and reference waveforms: one tile
    /// per active maths channel and per reference, added and removed as they come and go.
    /// </summary>
    public sealed class MathsSheetPopulator : IDisposable
    {
        /// <summary>First tile index of each kind, apart from the other kinds' indexes in the sheet.</summary>
        public const int FirstMathsIndex = 300, FirstReferenceIndex = 400;

        private readonly MathsModel _maths;
        private readonly ReferenceWaveformsModel _references;
        private readonly PropertiesSheetViewModel _sheet;
        /// <summary>
        /// These counters only grow, so each new tile gets a fresh index even after others are
        /// removed; e.g. after 300 and 301, removing 300 and adding a channel gives 302.
        /// </summary>
        private int _nextMaths = FirstMathsIndex, _nextReference = FirstReferenceIndex;

        public MathsSheetPopulator(MathsModel maths, ReferenceWaveformsModel references, PropertiesSheetViewModel sheet)
        {
            _maths = maths;
            _references = references;
            _sheet = sheet;
            _maths.Changed += OnChanged;
            _references.Changed += OnChanged;
            _references.References.CollectionChanged += OnChanged;
            // Runs once now to fill the sheet with what already exists.
            OnChanged(null, EventArgs.Empty);
        }

        private void OnChanged(object sender, EventArgs e)
        {
            // A channel that becomes inactive loses its tile on the next change, just like a
            // deleted one.
            var active = _maths.All.Where(c => c.Active).ToList();
            // Only tiles of this type are considered, so other items in the list are left alone;
            // the list is copied first because it is modified inside the loop.
            foreach (var tile in _sheet.MathsChannelList.OfType<MathsChannelGroupViewModel>().Where(t => !active.Contains(t.Channel)).ToList())
            {
                _sheet.MathsChannelList.Remove(tile);
                tile.Dispose();
            }
            // Each check runs against the list as it grows, so each active channel gets at most
            // one tile.
            foreach (var channel in active.Where(c => _sheet.MathsChannelList.OfType<MathsChannelGroupViewModel>().All(t => t.Channel != c)))
            {
                _sheet.MathsChannelList.Add(new MathsChannelGroupViewModel(_maths, channel, _nextMaths++));
            }

            foreach (var tile in _sheet.ReferenceWaveformList.OfType<ReferenceWaveformGroupViewModel>().Where(t => !_references.References.Contains(t.Reference)).ToList())
            {
                _sheet.ReferenceWaveformList.Remove(tile);
                tile.Dispose();
            }
            foreach (var reference in _references.References.Where(r => _sheet.ReferenceWaveformList.OfType<ReferenceWaveformGroupViewModel>().All(t => t.Reference != r)).ToList())
            {
                _sheet.ReferenceWaveformList.Add(new ReferenceWaveformGroupViewModel(_references, reference, _nextReference++));
            }
        }

        public void Dispose()
        {
            _maths.Changed -= OnChanged;
            _references.Changed -= OnChanged;
            _references.References.CollectionChanged -= OnChanged;
        }
    }
}
