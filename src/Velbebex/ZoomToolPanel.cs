/*
 * Builds a horizontal strip holding a zoom factor field and seven tool buttons, and forwards each
 * button click and zoom value change to a ToolPresenter that it creates with itself as the view.
 * The presenter drives the panel back through the IToolPanelView members, which enable buttons,
 * show or disable the whole panel and refresh the zoom field. The constructor relies on a fixed
 * order: widgets are built and the resource set released first, then the presenter is created. The
 * zoom field's range and value are set from the presenter before its ValueChanged handler is
 * attached.
 */
using System;
using System.Resources;

namespace Velbebex
{
    /// <summary>
    /// Zoom and pan tool panel for the scope window.
    /// </summary>
    internal partial class ZoomToolPanel : Gtk.HBox, IToolPanelView
    {
        public ToolPresenter GetPresenter()
        {
            return presenter;
        }

        /// <summary>
        /// Create the control and configure elements.
        /// </summary>
        public ZoomToolPanel()
        {
            // Every image and tooltip string below is looked up in this one resource set, which is
            // released once the last lookup is done.
            var resources = new ResourceManager(typeof(Velbebex.GarraRio.Gui.GarraRioForm));

            zoomSpin = new PlotArea("32eea766c5e09ae0afb27b87", false, 1) { Unit = ZoomUnit.Factor, TooltipText = ResourceStrings.GetString(resources, "ZoomTooltip") };
            Add(zoomSpin);

            // Each button gets its image, label, tooltip and Clicked handler before Add, and the
            // order of the Add calls gives the left-to-right order in the box.
            autoScaleButton = new Gtk.ToolButton(ImageConverter.GetImageWidget(resources, "ResizeAxes.bmp"), "e075cec0ad2681650b7d3dc5")
                { TooltipText = ResourceStrings.GetString(resources, "31036f4cf76b34edddafd88f") };
            autoScaleButton.Clicked += OnAutoScaleClicked;
            Add(autoScaleButton);

            selectButton = new Gtk.ToolButton(ImageConverter.GetImageWidget(resources, "Hand.bmp"), "801bd100a8fe349210d0d7c2") { TooltipText = ResourceStrings.GetString(resources, "f60b83c4326488738757c082") };
            selectButton.Clicked += OnSelectClicked;
            Add(selectButton);

            panButton = new Gtk.ToolButton(ImageConverter.GetImageWidget(resources, "PanTool.bmp"), "35e3b4fc4b8b218e62a8cc59") { TooltipText = ResourceStrings.GetString(resources, "c967c48e3dee5de169a6e8f2") };
            panButton.Clicked += OnPanClicked;
            Add(panButton);

            zoomInButton = new Gtk.ToolButton(ImageConverter.GetImageWidget(resources, "ZoomX.bmp"), "4fa99211aad91ded1c1b84e8") { TooltipText = ResourceStrings.GetString(resources, "f22a3b4d35c228a38890ff9e") };
            zoomInButton.Clicked += OnZoomInClicked;
            Add(zoomInButton);

            zoomOutButton = new Gtk.ToolButton(ImageConverter.GetImageWidget(resources, "ZoomY.bmp"), "9c201eefa608c25c2042944f") { TooltipText = ResourceStrings.GetString(resources, "3b4941a45543252934c6af85") };
            zoomOutButton.Clicked += OnZoomOutClicked;
            Add(zoomOutButton);

            zoomUndoButton = new Gtk.ToolButton(ImageConverter.GetImageWidget(resources, "ZoomUndo.bmp"), "917a8360ad49ccb0af1a5a3c") { TooltipText = ResourceStrings.GetString(resources, "4c752de96161a14f152fa6b9") };
            zoomUndoButton.Clicked += OnZoomUndoClicked;
            Add(zoomUndoButton);

            fullSizeButton = new Gtk.ToolButton(ImageConverter.GetImageWidget(resources, "Magnify.bmp"), "549182615cceb2e767838bcf") { TooltipText = ResourceStrings.GetString(resources, "237a603230e19965da6c61fe") };
            fullSizeButton.Clicked += OnFullSizeClicked;
            Add(fullSizeButton);

            // Called only after the last lookup above, so no widget depends on the resource set
            // staying open.
            resources.ReleaseAllResources();

            // The presenter is created only here, after every widget exists. Until this assignment
            // returns, presenter is null.
            presenter = new ToolPresenter(this);
            zoomSpin.Range = presenter.ZoomXRange;
            zoomSpin.Value = presenter.ZoomX;
            // Attaching the handler last keeps the initial range and value assignment from being
            // sent back to the presenter through OnZoomChanged.
            zoomSpin.ValueChanged += OnZoomChanged;
        }

        private void OnZoomChanged(object sender, EventArgs e)
        {
            presenter.ZoomX = zoomSpin.Value;
        }

        private void OnAutoScaleClicked(object sender, EventArgs e)
        {
            presenter.AutoScale();
        }

        private void OnSelectClicked(object sender, EventArgs e)
        {
            presenter.SelectPointerTool();
        }

        private void OnZoomInClicked(object sender, EventArgs e)
        {
            presenter.SelectZoomInTool();
        }

        private void OnZoomOutClicked(object sender, EventArgs e)
        {
            presenter.SelectZoomOutTool();
        }

        private void OnPanClicked(object sender, EventArgs e)
        {
            presenter.SelectPanTool();
        }

        private void OnZoomUndoClicked(object sender, EventArgs e)
        {
            presenter.UndoZoom();
        }

        private void OnFullSizeClicked(object sender, EventArgs e)
        {
            presenter.SwitchToFullView();
        }

        public void SetSelectedTool(ToolPresenter.ToolKind tool)
        {
        }

        public void EnableTools(bool enabled)
        {
            // Setting Sensitive on the box disables the zoom field and all buttons together,
            // whatever the per-button settings below.
            Sensitive = enabled;
        }

        public void EnableFullSize(bool enabled)
        {
            fullSizeButton.Sensitive = enabled;
        }

        public void EnableZoomUndo(bool enabled)
        {
            zoomUndoButton.Sensitive = enabled;
        }

        public void UpdateAxisZooms()
        {
            // Calls made while presenter is still null, such as from inside the ToolPresenter
            // constructor, leave the zoom field unchanged.
            if (presenter != null)
            {
                zoomSpin.Value = presenter.ZoomX;
            }
        }

        /// <summary>
        /// The interface property is mapped straight onto the widget's own Visible, so hiding
        /// through the view hides the whole panel.
        /// </summary>
        bool IToolPanelView.Visible
        {
            set
            {
                Visible = value;
            }
            get
            {
                return Visible;
            }
        }
    }
}
