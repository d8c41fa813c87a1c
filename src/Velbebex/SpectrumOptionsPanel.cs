/*
 * Keeps the spectrumConfig object in step with the spectrum option controls. Each handler copies
 * one control's value into spectrumConfig and then calls ApplySettings, which passes the whole
 * object to the current capture window's spectrum configuration. Handlers whose change affects
 * which other controls apply also refresh control sensitivity before applying.
 */
using System;

namespace Velbebex
{
    /// <summary>
    /// Display options for the spectrum view.
    /// </summary>
    internal partial class SpectrumOptionsPanel : ToolWindowBase
    {
        private void OnDisplayModeToggled(object sender, EventArgs e)
        {
            var item = sender as RadioBoxItem;
            bool active = item.Active;
            // A change of radio selection can raise this handler for an item that is not active,
            // so it returns early and only the active item writes its Tag.
            if (!active)
            {
                return;
            }

            // Tag must hold a boxed int, and the mode must be stored before UpdateRangeEnabled
            // reads it.
            spectrumConfig.DisplayMode = (int)item.Tag;
            UpdateRangeEnabled();
            ApplySettings();
        }

        private void OnAutoRangeToggled(object sender, EventArgs e)
        {
            spectrumConfig.AutoRange = autoRangeCheck.Active;
            ApplySettings();
        }

        private void OnLogScaleToggled(object sender, EventArgs e)
        {
            spectrumConfig.LogScale = logCheck.Active;
            UpdateDecadesEnabled();
            ApplySettings();
        }

        private void OnDecadesChanged(object sender, EventArgs e)
        {
            spectrumConfig.NumDecades = (int)decadesSpin.Value;
            ApplySettings();
        }

        private void OnShowLabelsToggled(object sender, EventArgs e)
        {
            spectrumConfig.ShowLabels = showLabelsCheck.Active;
            ApplySettings();
        }

        private void OnInvertToggled(object sender, EventArgs e)
        {
            spectrumConfig.Invert = invertCheck.Active;
            ApplySettings();
        }

        private void OnShowGridToggled(object sender, EventArgs e)
        {
            spectrumConfig.ShowGrid = showGridCheck.Active;
            ApplySettings();
        }

        private void UpdateRangeEnabled()
        {
            // Mode 0 is the only mode in which the range label and auto-range check are enabled.
            bool windowMode = spectrumConfig.DisplayMode == 0;
            rangeLabel.Sensitive = autoRangeCheck.Sensitive = windowMode;
        }

        private void UpdateDecadesEnabled()
        {
            // The decades controls are enabled only when XScale is Logarithmic.
            decadesSpin.Sensitive = decadesLabel.Sensitive = spectrumConfig.XScale == FftScaling.Logarithmic;
        }

        private void ApplySettings()
        {
            ((ICaptureHost)spectrumHost).CurrentCaptureWindow.SpectrumConfig.Apply(spectrumConfig);
        }
    }
}
