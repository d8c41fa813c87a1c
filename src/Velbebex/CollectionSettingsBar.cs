/*
 * A horizontal bar of three acquisition controls serves as the view for a
 * CollectionSettingsPresenter: a collection-time selector, a sample-count box and a
 * device-resolution selector. User changes go from each control's handler to the presenter, and
 * sample-count edits go straight to the settings' CollectionAdapter. The presenter pushes state
 * back through the Populate, Enable, Set and UpdateModel methods. The sample-count ValueChanged
 * handler is attached by UpdateModel, not by the constructor.
 */
using System;
using System.Linq;
using System.Resources;
using System.Collections.Generic;
using Gtk;
using Velbebex.GarraRio.Gui;

namespace Velbebex
{
    internal partial class CollectionSettingsBar : HBox, ICollectionSettingsView
    {
        public CollectionSettingsPresenter GetPresenter()
        {
            return presenter;
        }

        /// <summary>
        /// Packs the controls left to right in the order they are created. Each gets a tooltip from
        /// the GarraRioForm resources, and the resource manager is released once all three are
        /// read. The controller is cast to ICaptureHost, so a controller that lacks that interface
        /// throws InvalidCastException here.
        /// </summary>
        public CollectionSettingsBar(ICaptureController controller)
        {
            var resourceManager = new ResourceManager(typeof(GarraRioForm));

            collectionTimesControl = new ComboWrapper<ScaledValue>(new LayoutTable(), Constants.Get(60), true);
            ((Widget)collectionTimesControl).TooltipText = ResourceStrings.GetString(resourceManager, string.Intern("47096"));
            collectionTimesControl.Selector.SelectionChanged += OnCollectionTimeChanged;
            base.PackStart(collectionTimesControl);

            numSamplesBox = new PlotArea(string.Empty, false, Constants.Get(45));
            ((Widget)numSamplesBox).TooltipText = ResourceStrings.GetString(resourceManager, string.Intern("47097"));
            base.PackStart(numSamplesBox);

            deviceResolutionBox = new EnumSelector<DeviceResolution>();
            ((Widget)deviceResolutionBox).TooltipText = ResourceStrings.GetString(resourceManager, string.Intern("47100"));
            deviceResolutionBox.Changed += OnDeviceResolutionChanged;
            base.PackStart(deviceResolutionBox);

            resourceManager.ReleaseAllResources();
            // The presenter is created last, once every widget it can drive through this view
            // exists.
            presenter = new CollectionSettingsPresenter(this, (ICaptureHost)controller);
        }

        private void OnDeviceResolutionChanged(object c, EventArgs e)
        {
            presenter.SetDeviceResolution(deviceResolutionBox.SelectedItem);
        }

        private void OnCollectionTimeChanged(object c, EventArgs e)
        {
            presenter.SetCollectionTime(collectionTimesControl.Selector.SelectedItem);
        }

        /// <summary>
        /// Writes the edited count straight to the adapter. It returns early when there is no
        /// presenter or settings yet, or when the box is hidden. The int cast drops any fraction,
        /// so 1999.7 becomes 1999.
        /// </summary>
        private void OnNumSamplesChanged(object c, EventArgs e)
        {
            if (presenter == null || presenter.GetSettings() == null)
            {
                return;
            }
            if (((Widget)numSamplesBox).Visible)
            {
                presenter.GetSettings().CollectionAdapter.ConfigureMaxNumSamples((int)numSamplesBox.Value.Value);
            }
        }

        bool ICollectionSettingsView.Visible 
        {
            set 
            {
                ((Widget)this).Visible = value;
            }
            get 
            {
                return ((Widget)this).Visible;
            }
        }

        /// <summary>
        /// Clears FormatTimes on each entry before the selector receives the array, then shows the
        /// selector and selects item with the same flag cleared.
        /// </summary>
        public void PopulateCollectionTimes(ScaledValue[] list, ScaledValue item)
        {
            ScaledValue[] array = list;
            for (int i = 0; i < array.Length; i++)
            {
                array[i].FormatTimes = false;
            }
            collectionTimesControl.Selector.SetItems(list);
            ((Widget)collectionTimesControl).Show();
            item.FormatTimes = false;
            collectionTimesControl.Selector.SelectedItem = item;
        }

        /// <summary>
        /// Only resolutions whose Enabled is true are offered. A selection is made only when
        /// currentItem is in list; otherwise no selection call happens.
        /// </summary>
        public void PopulateResolutions(List<DeviceResolution> list, DeviceResolution currentItem)
        {
            var resolutions = 
                (from r in list
                    where r.Enabled
                    select r).ToArray();
            deviceResolutionBox.SetItems(resolutions);
            ((Widget)deviceResolutionBox).Show();
            if (list.Contains(currentItem))
            {
                deviceResolutionBox.SetSelectedItem(currentItem);
            }
        }

        public void EnableCollectionTimes(bool enabled)
        {
            ((Widget)collectionTimesControl).Sensitive = enabled;
        }

        public void EnableNumSamples(bool enabled)
        {
        }

        /// <summary>
        /// Visibility also gates OnNumSamplesChanged and UpdateModel, so a hidden box neither reads
        /// from nor writes to the adapter.
        /// </summary>
        public void SetNumSamplesVisible(bool visible)
        {
            ((Widget)numSamplesBox).Visible = visible;
            ((Widget)numSamplesBox).Sensitive = visible;
        }

        public void SetDeviceResolutionVisible(bool visible)
        {
            ((Widget)deviceResolutionBox).Visible = visible;
        }

        public void EnableDeviceResolution(bool enabled)
        {
            ((Widget)deviceResolutionBox).Sensitive = enabled;
        }

        public void SetCollectionTimesToolTip(string title, string body)
        {
            ((Widget)collectionTimesControl).TooltipText = title + System.Environment.NewLine + body;
        }

        public void UpdateModel()
        {
            if (presenter == null)
            {
                return;
            }
            AcquisitionSettings settings = presenter.GetSettings();
            if (settings == null)
            {
                return;
            }
            if (!((Widget)numSamplesBox).Visible)
            {
                return;
            }
            // The handler is detached while Range and Value are set, so these programmatic changes
            // are not written back to the adapter. Removing a handler that was never attached is a
            // no-op, which lets the first call simply attach it below.
            numSamplesBox.ValueChanged -= OnNumSamplesChanged;
            numSamplesBox.Range = presenter.GetSettings().CollectionAdapter.MaxNumSamplesRange;
            // The value takes the unit of the range maximum; for example, CurrentMaxNumSamples
            // 1000 gives ScaledValue(1000f, Range.Max.Unit).
            numSamplesBox.Value = new ScaledValue((float)presenter.GetSettings().CollectionAdapter.CurrentMaxNumSamples, numSamplesBox.Range.Max.Unit);
            numSamplesBox.ValueChanged += OnNumSamplesChanged;
        }
    }
}
