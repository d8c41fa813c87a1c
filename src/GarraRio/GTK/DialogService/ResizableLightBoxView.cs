using Gtk;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using GarraRio.GTK.Controls.Themed;
using System;

namespace GarraRio.GTK.DialogService
{
    /// <summary>
    /// A variant of <see cref="LightBoxView"/> that adds a <see cref="ThemedSlider"/> 
    /// which can be resized dynamically to a specified size.
    /// </summary>
    public abstract class ResizableLightBoxView : LightBoxView
    {
        private ThemedSlider _resizableSlider;

        // Size of light box window
        protected int MaxWidth;
        protected int MaxHeight;

        /// <summary>
        /// The base constructor must have created Content before InitializeComponent moves it into
        /// the slider.
        /// </summary>
        protected ResizableLightBoxView(ILightboxViewModel vm) : base(vm)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            // Remove the content from its current parent
            Remove(Content);

            _resizableSlider = new ThemedSlider()
            {   
                // Set up the resizable slider
                Name = "LightBoxContainer",
                Vexpand = true,
                Valign = Align.Fill,
                Hexpand = true,
                Halign = Align.Fill                
            };

            Disposables.Add(_resizableSlider);

            _resizableSlider.Add(Content);
            PackStart(_resizableSlider, true, true, 0);
        }

        /// <summary>
        /// Each requested dimension is capped at MaxWidth or MaxHeight; a request of 900 by 400
        /// with maxima 800 and 600 becomes 800 by 400.
        /// </summary>
        public void AdjustSize(int width, int height)
        {
            // Resize the resizable slider to the specified width/height
            _resizableSlider.SetSizeRequest(Math.Min(width, MaxWidth), Math.Min(height, MaxHeight));
        }
    }
}
