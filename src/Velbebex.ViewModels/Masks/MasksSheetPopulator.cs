/*
 * Mirrors two model collections into the properties sheet and the utility viewport grid. Every
 * CollectionChanged on the masks or actions runs a reconciling pass: it removes and disposes sheet
 * tiles whose item is gone and adds tiles for new items, ignoring the event arguments. The masks
 * pass also opens the masks viewport when the first mask appears and closes it when the last one
 * goes. The open viewport is tracked in a field that the viewport's own Closed event clears.
 * Construction runs both passes once; Dispose only unhooks the two events.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.GarraRio.Model.Masks;
using Velbebex.ViewModels.Actions;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// Keeps the window in step with the masks and actions: one tile per mask and per action in
    /// the properties sheet, and the masks viewport (the test result tiles) while any mask exists.
    /// </summary>
    public sealed class MasksSheetPopulator : IDisposable
    {
        private readonly MasksModel _masks;
        private readonly ActionsModel _actions;
        private readonly PropertiesSheetViewModel _sheet;
        private readonly Func<UtilityViewportGridViewModel> _grid;
        private ViewportViewModel _viewport;

        public MasksSheetPopulator(MasksModel masks, ActionsModel actions, PropertiesSheetViewModel sheet, Func<UtilityViewportGridViewModel> grid)
        {
            _masks = masks;
            _actions = actions;
            _sheet = sheet;
            _grid = grid;
            _masks.Masks.CollectionChanged += OnMasksChanged;
            _actions.Actions.CollectionChanged += OnActionsChanged;
            // The handlers use neither sender nor event arguments, so calling them with nulls
            // performs the initial fill.
            OnMasksChanged(null, null);
            OnActionsChanged(null, null);
        }

        private void OnMasksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // OfType limits the pass to mask tiles, so other entries of MaskGroupList are
            // untouched; the ToList snapshot allows removal inside the loop.
            foreach (var tile in _sheet.MaskGroupList.OfType<MaskGroupViewModel>().Where(t => !_masks.Masks.Contains(t.Mask)).ToList())
            {
                _sheet.MaskGroupList.Remove(tile);
                tile.Dispose();
            }
            foreach (Mask mask in _masks.Masks.Where(m => _sheet.MaskGroupList.OfType<MaskGroupViewModel>().All(t => t.Mask != m)).ToList())
            {
                _sheet.MaskGroupList.Add(new MaskGroupViewModel(mask, _masks));
            }

            // The grid is fetched on every pass. When there is none, the sheet is still updated
            // but the viewport is neither opened nor closed; the next masks change repeats the
            // count and field checks.
            UtilityViewportGridViewModel grid = _grid?.Invoke();
            if (grid == null)
            {
                return;
            }
            if (_masks.Masks.Count > 0 && _viewport == null)
            {
                // A new tile list, body and header are built each time the viewport opens, each
                // layer wrapping the next.
                var header = new MasksMemberHeaderViewModel(new MasksMemberBodyViewModel(new MasksLozengesViewModel(_masks)));
                // If the user closes the viewport, the field is cleared, so a later masks change
                // with masks present opens a new one.
                header.Closed += (s, args) => _viewport = null;
                _viewport = grid.ShowUtility(header);
            }
            else if (_masks.Masks.Count == 0 && _viewport != null)
            {
                // Clearing the field after closing lets the next first mask open a fresh viewport.
                grid.CloseUtility(_viewport);
                _viewport = null;
            }
        }

        private void OnActionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var tile in _sheet.ActionList.OfType<ActionGroupViewModel>().Where(t => !_actions.Actions.Contains(t.Action)).ToList())
            {
                _sheet.ActionList.Remove(tile);
                tile.Dispose();
            }
            foreach (ScopeAction action in _actions.Actions.Where(a => _sheet.ActionList.OfType<ActionGroupViewModel>().All(t => t.Action != a)).ToList())
            {
                _sheet.ActionList.Add(new ActionGroupViewModel(action, _actions));
            }
        }

        public void Dispose()
        {
            // Only the subscriptions are released; tiles already in the sheet and an open viewport
            // stay where they are.
            _masks.Masks.CollectionChanged -= OnMasksChanged;
            _actions.Actions.CollectionChanged -= OnActionsChanged;
        }
    }
}
