/*
 * A Gtk toolbar row for a smart view, with a caption label, add and delete icon buttons and a
 * separator, plus a separate Xwt menu holding matching Add and Delete items. Icons and texts are
 * read from the resources of the GarraRioForm type. Each button shares its click handler with its
 * menu item, and both forward to the SmartView that the toolbar creates with itself as the view.
 * Only the add and delete enable calls change any widget state; the other view calls leave the
 * toolbar unchanged.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Resources;
using Gtk;
using Velbebex.MVVM;

#endregion
namespace Velbebex
{
    /// <summary>
    /// Toolbar of a smart view
    /// </summary>
    internal class ViewportToolbar : Gtk.HBox , IMeasurementPerformanceView
    {
        /// <summary>
        /// The menu is not packed into the toolbar; callers get it here to show it elsewhere.
        /// </summary>
        public Xwt.Menu GetMenu()
        {
            return menu;
        }

        /// <summary>Creates a new instance</summary>
        /// <param name="controller">Capture controller</param>
        public ViewportToolbar(ICaptureController controller) : base(false, 2)
        {
            menu = new Xwt.Menu();

            // Ampersands are stripped from the caption so it reads as plain text in the label.
            var separator = new Gtk.Label(Velbebex.GarraRio.Properties.Resources.GetCaption().Replace("&", ""));
            this.Add(separator);

            // The manager is released only after every icon and string lookup below has been made.
            var mgr = new System.Resources.ResourceManager(typeof(Velbebex.GarraRio.Gui.GarraRioForm));

            addButton = new Gtk.Button((Gtk.Widget)ImageConverter.GetGtkImage(mgr, "addIcon"));
            addButton.TooltipText = ResourceStrings.GetString(mgr, "BtnAddTooltipText");
            // The button and the matching menu item share this handler, so both routes reach the
            // same SmartView call.
            addButton.Clicked += add_Click;
            this.Add(addButton);

            deleteButton = new Gtk.Button((Gtk.Widget)ImageConverter.GetGtkImage(mgr, "delete"));
            deleteButton.TooltipText = ResourceStrings.GetString(mgr, "BtnCloseTooltipText");
            deleteButton.Clicked += delete_Click;
            this.Add(deleteButton);

            menuAddButton = new Xwt.MenuItem(mgr.GetString("Add"));
            menuAddButton.Image = ImageConverter.GetImage(mgr, "addIcon");
            menuAddButton.Clicked += add_Click;
            GetMenu().Items.Add(menuAddButton);

            menuDeleteButton = new Xwt.MenuItem(mgr.GetString("Delete"));
            menuDeleteButton.Image = ImageConverter.GetImage(mgr, "delete");
            menuDeleteButton.Clicked += delete_Click;
            GetMenu().Items.Add(menuDeleteButton);

            this.Add(new Gtk.SeparatorToolItem());
            mgr.ReleaseAllResources();

            // SmartView is created last, with this toolbar as its view; EnableAdd and EnableDelete
            // dereference the buttons and menu items, so those must exist by then.
            smartView = new SmartView(this, controller);
        }

        /// <summary>
        /// Deletion is left entirely to SmartView, whichever control raised the click.
        /// </summary>
        private void delete_Click(object o, EventArgs e)
        {
            smartView.Delete();
        }

        private void add_Click(object o, EventArgs e)
        {
            smartView.Add();
        }

        /// <inheritdoc/>
        public SmartView GetSmartView()
        {
            return smartView;
        }

        /// <inheritdoc/>
        public void PopulateFontSizes(System.Collections.IList list, int index)
        {
        }

        /// <inheritdoc/>
        public void SetAutoWidthToggle(bool down)
        {

        }

        /// <inheritdoc/>
        public void EnableFontSizes(bool enabled)
        {
        }

        /// <inheritdoc/>
        public void EnableAutoWidth(bool enabled)
        {
        }

        /// <inheritdoc/>
        public void EnableMenu(bool enabled, bool visible)
        {
        }

        /// <inheritdoc/>
        public void EnableAdd(bool enabled)
        {
            // The toolbar button and the menu item are set together, so neither stays usable while
            // the other is disabled.
            addButton.Sensitive = enabled;
            menuAddButton.Sensitive = enabled;
        }

        /// <inheritdoc/>
        public void EnableEdit(bool enabled)
        {
        }

        /// <inheritdoc/>
        public void EnableDelete(bool enabled)
        {
            // Same pairing as EnableAdd, here for the delete button and its menu item.
            deleteButton.Sensitive = enabled;
            menuDeleteButton.Sensitive = enabled;
        }

        /// <inheritdoc/>
        public void SetDeepMeasureEnabled(bool enabled)
        {
        }

        /// <inheritdoc/>
        public void SetDeepMeasureVisible(bool visible)
        {
        }
        
        private SmartView smartView;
        private Button addButton;
        private Button deleteButton;
        private Xwt.Menu menu;
        private Xwt.MenuItem menuAddButton;
        private Xwt.MenuItem menuDeleteButton;

        
        /// <summary>
        /// Maps the interface's Visible onto the Gtk widget's own Visible property.
        /// </summary>
        bool IMeasurementPerformanceView.Visible
        {
	        get { return base.Visible; }
	        set { base.Visible = value; }
        }
    }
}
