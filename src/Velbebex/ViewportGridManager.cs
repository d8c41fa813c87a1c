/*
 * Keeps a list of viewport children shown in a single column, with one row per child and a
 * selected index into that list. Adding a child selects it, registers it with the coordinator and
 * places its GUI in the grid panel. Incoming data goes to the properties updater first and then to
 * the coordinator. Saving writes the gridlines, a grid item and a viewports collection, and
 * loading clears the current children before rebuilding them from that collection.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Velbebex.GarraRio.ViewportGrid;

#endregion

namespace Velbebex
{
    /// <summary>Grid widget containing viewports</summary>
    internal sealed partial class ViewportGridManager 
    : IGridGui, IGridLayoutProvider, BusyFormMode, IDisposable
    {
        public event Action ViewportChildChanged;

        public event Action GridLayoutChanged;

        public void ReceiveData(DataInfo info, FrameHost.Frame parentFrame)
        {
            // Properties are updated first, then the same data goes to the coordinator together
            // with the frame it belongs to.
            propertiesUpdater.Update(info);
            coordinator.ReceiveData(info, parentFrame);
        }

        public void ClearCaches()
        {
            // Clearing is left to the coordinator; the children list and the selection stay as
            // they are.
            coordinator.ClearCaches();
        }

        // ========================================
        // IGridGui implementation.

        #region IGridGui implementation

        /// <inheritdoc/>
        public IViewportGridView ViewportGridGui
        {
            get { return gridPanel; }
        }

        #endregion

        #region IViewportContainerImplementation

        /// <inheritdoc/>
        public void SetLayout(int numRows, int numColumns)
        {
            
        }
        
        /// <inheritdoc/>
        public void SetLayout(GridLayout gridLayout)
        {
            
        }

        /// <inheritdoc/>
        public int NumRows
        {
            // Rows equal the number of children, and with NumColumns fixed at 1 every viewport has
            // its own row; three children give a 3 x 1 grid.
            get { return viewportChildren.Count; }
        }

        /// <inheritdoc/>
        public int NumColumns
        {
            get { return 1; }
        }

        /// <inheritdoc/>
        public GridLayout GridLayout
        {
            // No layout object is kept, so callers get the default GridLayout value whatever
            // layout was requested.
            get { return default(GridLayout); }
        }

        /// <inheritdoc/>
        public bool IsAutomaticLayout
        {
            // Layout is always reported as automatic, and any value assigned is discarded.
            get { return true; }
            set { }
        }

        /// <inheritdoc/>
        public void MoveViewportChild(IViewportChild viewportChild, int viewportIndex)
        {
        }

        /// <inheritdoc/>
        public void MoveViewportChildNext(IViewportChild viewportChild)
        {
        }
        
        /// <inheritdoc/>
        public void MoveViewportChildPrevious(IViewportChild viewportChild)
        {
        }

        /// <inheritdoc/>
        public IEnumerable<IViewportChild> ViewportChildren
        {
            get { return viewportChildren; }
        }
        
        /// <inheritdoc/>
        public void ResetGridlines()
        {
        }
        
        /// <inheritdoc/>
        public bool CanResetGridlines
        {
            get { return false; }
        }
        
        /// <inheritdoc/>
        public void ArrangeViewportChildren()
        {
        }
        
        /// <inheritdoc/>
        public bool CanArrangeViewportChildren
        {
            get { return false; }
        }
        
        /// <inheritdoc/>
        public void ArrangeViewports()
        {
        }
        
        /// <inheritdoc/>
        public bool CanArrangeViewports
        {
            get { return false; }
        }

        /// <inheritdoc/>
        public int NumViewports
        {
            // Same count as NumRows, since each viewport is one child in the single column.
            get { return viewportChildren.Count; }
        }

        /// <inheritdoc/>
        public int SelectedViewportIndex
        {
            get { return selectedViewportIndex; }
        }

        /// <inheritdoc/>
        public IViewportChild GetSelectedViewportChild()
        {
            // A negative index means nothing is selected, so null is returned instead of indexing
            // the list; a non-negative index must be below viewportChildren.Count, or the indexer
            // throws.
            if(selectedViewportIndex < 0)
            {
                return null;
            }

            return viewportChildren[selectedViewportIndex];
        }
        
        /// <inheritdoc/>
        public void AddChannelToViewportChild(int channel)
        {
        }
        
        /// <inheritdoc/>
        public IPropertiesUpdater PropertiesUpdater
        {
            get { return propertiesUpdater; }
        }

        /// <inheritdoc/>
        public void UpdateViewportsByChannel(int channelIndex)
        {
        }
        
        /// <inheritdoc/>
        public void ResetAdornments()
        {
        }
        
        /// <inheritdoc/>
        public IViewportChild GetValidViewportChild()
        {
            // The selected child is the only one treated as valid, so this returns null whenever
            // nothing is selected.
            return GetSelectedViewportChild();
        }

        #endregion
        
        #region Viewport Child Methods
        
        /// <summary>
        /// Adding a child always makes it the selection; the coordinator learns of the child before
        /// its GUI is placed in the panel.
        /// </summary>
        private void AddViewportChild(IViewportChild viewportChild)
        {
            viewportChildren.Add(viewportChild);
            // IndexOf after Add finds the new child at the end, so with two children already
            // present the index becomes 2; if the same instance was already in the list, its
            // earlier index is selected instead.
            selectedViewportIndex = viewportChildren.IndexOf(viewportChild);
            coordinator.AddViewportChild(viewportChild);
            gridPanel.AddViewport(viewportChild.ViewportChildGui);
        }

        private void RemoveViewportChildren()
        {
            // The first remaining child is always removed; RemoveViewportChild must take it out of
            // viewportChildren, or Count never drops and the loop never ends.
            while(viewportChildren.Count > 0)
            {
                RemoveViewportChild(viewportChildren[0]);
            }
        }
        
        #endregion

        #region ISave implementation
    
        /// <inheritdoc/>
        public void SaveTo(
            SettingsItem item,
            bool savePersistenceData, 
            bool readOnly
        )
        {
            // Gridlines are written to the item before the grid item and the viewports collection
            // are created.
            SaveGridlines(item);
            item.CreateItem(GridGuiSettings.GridKey);

            ItemCollection viewportChildCollection = item.CreateCollection
            (
                GridGuiSettings.ViewportsKey
            );

            // Each child is saved into this collection, and both flags are passed through
            // unchanged.
            SaveViewportChildren(viewportChildCollection, savePersistenceData, readOnly);
        }
        
        #endregion

        #region ILoad implementation
        
        /// <inheritdoc/>
        public void LoadFrom(SettingsItem item)
        {
            // Existing children are removed first, so the loaded viewports replace them instead of
            // joining them.
            RemoveViewportChildren();
            ItemCollection viewportChildCollection = 
                item.GetCollection(GridGuiSettings.ViewportsKey);

            // When the settings hold no viewports collection, the grid stays empty after the
            // removal above.
            if(viewportChildCollection != null)
            {
                LoadViewportChildren(viewportChildCollection);
            }
        }

        #endregion
    }
}
