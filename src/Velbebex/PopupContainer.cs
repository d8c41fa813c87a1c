/*
 * Hidden-by-default VBox holding popups as child widgets: AddPopup appends one, which must be a
 * GraphView, and PopupExists finds it by reference among the children. LoadSize, DoShow and Load
 * show the container, every expose hides it again, and IsMinimized reads the inverse of Visible.
 */
using System;
using System.Drawing;
using Gdk;
using Gtk;
using Velbebex.Interfaces.Settings;
using Action = System.Action;
using Point = System.Drawing.Point;

namespace Velbebex
{
    internal sealed class PopupContainer : VBox, IPopupContainer, ISettingsItemSave, IDisposable
    {
        public PopupContainer()
        {
            this.Visible = false;
        }

        protected override bool OnExposeEvent(EventExpose evnt)
        {
            // Each expose resets Visible to false before the base handler runs.
            this.Visible = false;
            return base.OnExposeEvent(evnt);
        }

        public void LoadSize()
        {
            this.Visible = true;
            this.ShowAll();
        }

        public void UpdateSize()
        {
        }

        public void DoMaximize()
        {
        }

        public void DoMaximizeRestore()
        {
        }

        public void DoShow()
        {
            this.ShowAll();
        }

        public void DoHide()
        {
        }

        public bool PopupExists(IPopup popup)
        {
            Widget[] children = this.Children;
            for (int i = 0; i < children.Length; i++)
            {
                // Reference comparison: a popup counts only if that same object is a child.
                if (children[i] == popup)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddPopup(IPopup popup)
        {
            // A popup that is not a GraphView makes this cast throw InvalidCastException.
            this.Add((Widget)(GraphView)popup);
        }

        public bool IsMinimized
        {
            get
            {
                return this.Visible == false;
            }
            private set
            {
                this.Visible = value == false;
            }
        }

        public void ShowPopup()
        {
        }

        public void HidePopup()
        {
        }

        public void Load(SettingsItem item)
        {
            this.ShowAll();
        }

        public void Save(SettingsItem item)
        {
        }
    }
}
