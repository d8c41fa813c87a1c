namespace Velbebex.GarraRio.GTK.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager GetResourceManager() {
            if ((resourceMan == null)) {
                resourceMan = new global::System.Resources.ResourceManager("Velbebex.GarraRio.GTK.Properties.Resources", typeof(Resources).Assembly);
            }
            return resourceMan;
        }
        
        /// <summary>
        ///   Returns the culture used for resource lookups.
        /// </summary>
        internal static global::System.Globalization.CultureInfo GetResourceCulture() {
            return resourceCulture;
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static void SetResourceCulture(global::System.Globalization.CultureInfo culture) {
            resourceCulture = culture;
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GetBitmapResource01() {
            object obj = GetResourceManager().GetObject("120g_icon", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GetBitmapResource02() {
            object obj = GetResourceManager().GetObject("_250B_changes", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        /// <summary>
        ///   Looks up a localized string.
        /// </summary>
        internal static string GetStringResource() {
            return GetResourceManager().GetString("_507e_Information", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GetBitmapResource03() {
            object obj = GetResourceManager().GetObject("arrow_down_8px", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GetBitmapResource04() {
            object obj = GetResourceManager().GetObject("arrow_up_8px", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GetBitmapResource05() {
            object obj = GetResourceManager().GetObject("icon_velbebex_app_64", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GetBitmapResource06() {
            object obj = GetResourceManager().GetObject("icon_velbebex_usb_16", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GetBitmapResource07() {
            object obj = GetResourceManager().GetObject("main_icon_16", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GetBitmapResource08() {
            object obj = GetResourceManager().GetObject("ps6402_flash32", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GetBitmapResource09() {
            object obj = GetResourceManager().GetObject("ps6403_flash32", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap GetBitmapResource10() {
            object obj = GetResourceManager().GetObject("BitmapResource10", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
}
