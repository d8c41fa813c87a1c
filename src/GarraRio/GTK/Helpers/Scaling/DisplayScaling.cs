namespace GarraRio.GTK.Helpers.Scaling
{
    /// <summary>The resolution of the default screen, for turning pixels into points.</summary>
    public static class DisplayScaling
    {
        /// <summary>Dots per inch of the default screen; 96 when GTK does not know it.</summary>
        public static double Dpi
        {
            get
            {
                var resolution = Gdk.Screen.Default?.Resolution ?? -1;
                return resolution > 0 ? resolution : 96.0;
            }
        }
    }
}
