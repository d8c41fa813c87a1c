/*
 * Properties side panel for a view: a coloured header with a title and a close button, above a
 * scrollable table of property rows. The constructor fills the table by passing a shared row
 * counter by reference to each panel. It pairs every panel with a presenter over one shared
 * IViewPropertyCollection, and those presenters are collected in compositeDisposal and disposed
 * together with the widget. Visibility is kept in a field; it is forced off when the widget is
 * realized and applied again each time the widget is shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using Gtk;
using Velbebex.Common;
using Velbebex.Common.Controls;
using System.Drawing;

namespace Velbebex
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "It's all local to the Gtk View")]
    internal class ViewTitleBar : EventBox, IGarraRioProperties
    {
        private readonly VBox vBox1;
        private readonly Button closeButton;
        private readonly IViewPropertyCollection viewPropertyCollection;
        private readonly List<IDisposable> compositeDisposal;
        private readonly Table viewPropertiesTable;
        /// <summary>
        /// Requested visibility, kept separately because realization hides the whole tree and
        /// OnShown restores it from this value.
        /// </summary>
        private bool visible;
        private bool propertiesVisible;

        /// <summary>
        /// Subscribers are attached directly to the close button's Clicked event, so the sender
        /// they receive is the button, not this title bar.
        /// </summary>
        public event EventHandler CloseButtonClick
        {
            add { closeButton.Clicked += value; }
            remove { closeButton.Clicked -= value; }
        }

        /// <summary>
        /// Stores the flag before acting so a later OnShown applies the same state. True shows all
        /// child widgets; false hides only this box.
        /// </summary>
        public void UpdateVisibility(bool value)
        {
            visible = value;
            if (value)
            {
                ShowAll();
            }
            else
            {
                Hide();
            }
        }

        public IViewPropertyCollection ViewPropertyCollection
        {
            get { return viewPropertyCollection; }
        }

        #region IGarraRioProperties implementation

        /// <summary>
        /// Only stores the flag; no widget is shown or hidden here.
        /// </summary>
        bool IGarraRioProperties.PropertiesVisible
        {
            get
            {
                return propertiesVisible;
            }
            set
            {
                propertiesVisible = value;
            }
        }


        #endregion IGarraRioProperties implementation

        public ViewTitleBar()
        {
            vBox1 = new VBox(false, Constants.cbx(4));
            viewPropertyCollection = new ViewPropertyCollection();
            compositeDisposal = new List<IDisposable>();

            BorderWidth = (uint)Constants.cbx(4);
            Add(vBox1);

            // The stream and the icon are disposed as soon as the pixbuf is built; the button
            // image holds only the pixbuf.
            using (Stream stream = typeof(ControlBoxButton).Assembly.GetManifestResourceStream("Velbebex.Common.Assets.Controls.ButtonClose.ico"))
            using (System.Drawing.Icon iconButton = new Icon(stream, Constants.cbx(39), Constants.cbx(39)))
            {
                Gdk.Pixbuf pic = iconButton.ToBitmap().ToPixbuf();
                closeButton = new Button(new Gtk.Image(pic));
            }

            Alignment closeButtonAlignment = new Alignment(Constants.ckk(2), Constants.ckk(0), Constants.ckk(0), Constants.ckk(2));
            closeButtonAlignment.Add(closeButton);

            EventBox p = new EventBox();
            p.ModifyBg(StateType.Normal, new Gdk.Color((byte)Constants.cbx(49), (byte)Constants.cbx(18), (byte)Constants.cbx(74)));

            // Used for the title text only, then released right after.
            ResourceManager resourceManager = new ResourceManager(typeof(PropertyResources));
            Label label = new Label(resourceManager.GetString("PropertyTitle"));
            label.SetAlignment(Constants.ckk(0), Constants.ckk(1));
            label.ModifyFg(StateType.Normal, new Gdk.Color((byte)Constants.cbx(75), (byte)Constants.cbx(75), (byte)Constants.cbx(75)));
            resourceManager.ReleaseAllResources();

            HBox hBoxButton = new HBox(false, 0);
            p.Add(hBoxButton);
            hBoxButton.PackStart(label, false, false, (uint)Constants.cbx(4));
            hBoxButton.Add(closeButtonAlignment);

            vBox1.PackStart(p, false, false, 0);

            viewPropertiesTable = new Table((uint)Constants.cbx(76), (uint)Constants.cbx(3), false);

            EventBox viewPropertyGridBox = new EventBox();
            viewPropertyGridBox.ModifyBg(StateType.Normal, new Gdk.Color((byte)Constants.cbx(75), (byte)Constants.cbx(75), (byte)Constants.cbx(75)));
            viewPropertyGridBox.Add(viewPropertiesTable);

            ScrolledWindow swProperty = new ScrolledWindow();
            swProperty.AddWithViewport(viewPropertyGridBox);
            swProperty.SetSizeRequest(Constants.cbx(77), -1);
            vBox1.Add(swProperty);

            // Shared row cursor. Each panel below gets it by reference, so whatever rows one panel
            // takes are reflected in where the next panel starts.
            uint propertyRow = 0;

            var sampleSettingsPanel = new SampleSettingsPanel(viewPropertiesTable, ref propertyRow);
            var sampleSettingsPresenter = new SampleSettingsPresenter(viewPropertyCollection);
            compositeDisposal.Add(sampleSettingsPresenter);
            // This presenter receives its view through SetView after construction, unlike the
            // spectrum, waveform and status presenters, which take their panel in the constructor.
            sampleSettingsPresenter.SetView(sampleSettingsPanel);

            var spectrumOptionsPanel = new SpectrumOptionsPanel2(viewPropertiesTable, ref propertyRow);
            compositeDisposal.Add(new SpectrumOptionsPresenter(spectrumOptionsPanel, viewPropertyCollection));

            // Adds a fixed number of generic property rows. Each row is bound to the collection by
            // its zero-based index and takes exactly one table row, so propertyRow moves by one
            // per pass.
            for (int propertyIndex = 0; propertyIndex < Constants.cbx(35); propertyIndex++)
            {
                var propertyModel = new ItemListFrame();
                var propertyRenderer = new PropertyValuePresenter(propertyModel, viewPropertyCollection, propertyIndex);
                compositeDisposal.Add(propertyRenderer);

                // The frame spans from column 0 to the table's full column count, with the same
                // attach options and padding used horizontally and vertically.
                viewPropertiesTable.Attach(propertyModel, 0, (uint)Constants.cbx(3),
                    propertyRow, propertyRow + 1,
                    (AttachOptions)Constants.cbx(9), (AttachOptions)Constants.cbx(9), (uint)Constants.cbx(3), (uint)Constants.cbx(3));

                propertyRow += 1;
            }

            var waveformPanel = new WaveformPanel(viewPropertiesTable, ref propertyRow);
            compositeDisposal.Add(new WaveformPresenter(waveformPanel, viewPropertyCollection));

            var portStatsPanel = new PortStatsPanel(viewPropertiesTable, ref propertyRow);
            var portStatsPresenter = new PortStatsPresenter(viewPropertyCollection);
            compositeDisposal.Add(portStatsPresenter);
            portStatsPresenter.SetView(portStatsPanel);

            var triggerInfoPanel = new TriggerInfoPanel(viewPropertiesTable, ref propertyRow);
            var statusPanel = new StatusPanel(viewPropertiesTable, ref propertyRow);
            // A single presenter drives both the status panel and the trigger info panel.
            compositeDisposal.Add(new StatusPresenter(statusPanel, triggerInfoPanel, viewPropertyCollection));

            // The reference row is added only when the CopyToReference resource text is non-empty;
            // otherwise neither the row nor its presenter is created.
            if (!string.IsNullOrEmpty(AppResources.GetString("CopyToReference", true, false)))
            {
                var referenceControl = new LabelLayoutBase(viewPropertiesTable, ref propertyRow);
                var referenceControlPresenter = new ReferenceControlPresenter(referenceControl, viewPropertyCollection);
                compositeDisposal.Add(referenceControlPresenter);
            }
        }

        /// <summary>
        /// Presenters are disposed in the order they were added, before the widget itself.
        /// </summary>
        public override void Dispose()
        {
            compositeDisposal.ForEach(d => d.Dispose());
            base.Dispose();
        }

        /// <summary>
        /// Realizing hides the whole tree, so nothing appears before the stored visibility is
        /// applied.
        /// </summary>
        protected override void OnRealized()
        {
            base.OnRealized();
            HideAll();
        }

        /// <summary>
        /// Applies the stored flag on every show, so a plain Show cannot override an earlier
        /// UpdateVisibility(false).
        /// </summary>
        protected override void OnShown()
        {
            base.OnShown();
            UpdateVisibility(visible);
        }
    }
}
