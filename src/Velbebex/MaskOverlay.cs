/*
 * Implements IMaskOverlay with no behaviour: every method returns without effect and none of the
 * four events is raised here, so calls are accepted and ignored.
 */
using System;

namespace Velbebex
{
    internal sealed class MaskOverlay : IMaskOverlay
    {
        public event Action OnClosed;

        public event Action<int> PolygonSelectionChanged;

        public event Action<int> PointSelectionChanged;

        public event Action PolygonChanged;

        public void SetMask(IMask mask)
        {
        }

        public void RemoveMask(int position)
        {
        }

        public void ClearMask()
        {
        }

        public void SetVisible(bool visible)
        {
        }

        public void SelectPolygon(uint maskIndex, uint? pointIndex)
        {
        }
    }
}
