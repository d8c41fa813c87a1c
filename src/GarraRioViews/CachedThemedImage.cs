/*
 * Supplies themed tab images from one shared PixbufTitleBarIconProvider resolved from the IoC
 * container. It passes the base class delegates that attach and detach a handler on that
 * provider's CacheChanged event, and it answers each image request from the provider's cache. The
 * shorter constructors pass false for colorizing and -1 for any size not given.
 */
using Gdk;
using GarraRio.GTK.Controls.Themed;

namespace GarraRioViews
{
    /// <summary>
    /// Provides a <see cref="ThemedImageBase"/> for tray tabs which provide a base icon
    /// </summary>
    internal sealed class CachedThemedImage : ThemedImageBase
    {
        /// <summary>
        /// Static, so every instance shares the provider resolved once for this type.
        /// </summary>
        private static readonly PixbufTitleBarIconProvider cache = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<PixbufTitleBarIconProvider>(Velbebex.MVVM.IoC.VelbebexIoC.DefaultInstanceName);
        
        public CachedThemedImage(string resourceAssemblyId, bool baseColorize, int imageWidth, int imageHeight)
        :base(a => cache.CacheChanged += a, a => cache.CacheChanged -= a,  resourceAssemblyId, baseColorize, imageWidth, imageHeight)
        {
        }
        public CachedThemedImage(string resourceAssemblyId) : this(resourceAssemblyId, false, -1, -1)
        {
            
        }
        
        public CachedThemedImage(string resourceAssemblyId, bool baseColorize) : this(resourceAssemblyId, baseColorize, -1, -1)
        {
            
        }

        public CachedThemedImage(string resourceAssemblyId, int imageWidth, int imageHeight) : this(resourceAssemblyId, false, imageWidth, imageHeight)
        {
            
        }

        protected override Pixbuf GetImage(string resourceId, Velbebex.Services.Themes.ThemedIconState state)
        {
            return cache.GetImage(resourceId, state);
        }
    }  
}
