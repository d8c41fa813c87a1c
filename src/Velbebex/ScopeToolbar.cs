/*
 * Toolbar view for an IToolbarSource presenter. Auto-setup and home clicks call the presenter, and
 * the persistence and spectrum option buttons open their popups just below the toolbar. The Set
 * methods toggle sensitivity or visibility of individual buttons.
 */
using System;
using Gtk;

namespace Velbebex
{
    internal partial class ScopeToolbar : HBox, IScopeToolbarView
    {
        public IToolbarSource GetPresenter()
        {
            return presenter;
        }

        /// <summary>
        /// Places the popup under the clicked button. x is the parent window's position plus the
        /// button's left allocation, and y is the window position plus the toolbar's bottom edge.
        /// For a window at (100, 50), a button at Left 40 and a toolbar with Top 0 and Height 30,
        /// the popup moves to (140, 80). Refresh runs before Move so the popup shows current
        /// options.
        /// </summary>
        private void OnPersistenceOptionsClicked(object c, EventArgs e)
        {
            int x, y;
            ((Gdk.Window)((Widget)this).ParentWindow).GetPosition(out x, out y);
            x += ((Widget)c).Allocation.Left;
            y += base.Allocation.Top + base.Allocation.Height;
            persistenceOptionsPopup.Refresh();
            persistenceOptionsPopup.Move(x, y);
        }

        /// <summary>
        /// Uses the same placement as the persistence popup, applied to the spectrum options popup.
        /// </summary>
        private void OnSpectrumOptionsClicked(object c, EventArgs e)
        {
            int x, y;
            ((Gdk.Window)((Widget)this).ParentWindow).GetPosition(out x, out y);
            x += ((Widget)c).Allocation.Left;
            y += base.Allocation.Top + base.Allocation.Height;
            spectrumOptionsPopup.Refresh();
            spectrumOptionsPopup.Move(x, y);
        }

        private void OnAutoSetupClicked(object c, EventArgs e)
        {
            presenter.AutoSetup();
        }

        private void OnHomeClicked(object c, EventArgs e)
        {
            presenter.GoHome();
        }

        public void SetSpectrumOptionsEnabled(bool enabled)
        {
            ((Widget)spectrumOptionsButton).Sensitive = enabled;
        }

        public void SetSpectrumOptionsVisible(bool visible)
        {
            ((Widget)spectrumOptionsButton).Visible = visible;
        }

        public void SetPersistanceOptionsEnabled(bool enabled)
        {
            ((Widget)persistenceOptionsButton).Sensitive = enabled;
        }

        public void SetPersistanceOptionsVisible(bool visible)
        {
            ((Widget)persistenceOptionsButton).Visible = visible;
        }

        public void SetAutoSetupEnabled(bool enabled)
        {
            ((Widget)autoSetupButton).Sensitive = enabled;
        }

        public void SetHomeButtonEnabled(bool enabled)
        {
            ((Widget)homeButton).Sensitive = enabled;
        }

        public void Close() {}

        public void SetScopeWindowButtonPressed(bool isScopeWindow) {}
        public void SetSpectrumWindowButtonPressed(bool isSpectrumWindow) {}
        public void SetPersistanceWindowButtonPressed(bool isPersistanceWindow) {}

        /// <summary>
        /// Sets the container and both window buttons, so each widget's own Sensitive flag follows
        /// enabled.
        /// </summary>
        public void SetWindowButtonsEnabled(bool enabled)
        {
            ((Widget)windowButtonBox).Sensitive = enabled;
            ((Widget)scopeWindowButton).Sensitive = enabled;
            ((Widget)spectrumWindowButton).Sensitive = enabled;
        }

        public void SetSpectrumWindowButtonVisible(bool visible) {}

        public void SetPersistenceWindowButtonVisible(bool visible) {}
    }
}
