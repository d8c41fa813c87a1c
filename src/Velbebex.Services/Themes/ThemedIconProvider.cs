using System;
using System.Collections.Generic;
using Color = Velbebex.Common.Types.Drawing.Color;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// Creates and keeps one icon per resource id. On a theme change it forgets the recoloured
    /// images and raises <see cref="CacheChanged"/>, so that the images showing them redraw.
    /// </summary>
    public abstract class ThemedIconProvider<TIcon, T> : IDisposable
        where TIcon : ThemedIcon<T>
        where T : class
    {
        private readonly Dictionary<string, TIcon> icons = new Dictionary<string, TIcon>(StringComparer.Ordinal);
        private readonly IDisposable themeSubscription;

        protected ThemedIconProvider()
        {
            if (!Theme.Instance.IsDisposed)
            {
                themeSubscription = Theme.Instance.ThemeChanged.Subscribe(_ => OnThemeChanged());
            }
        }

        /// <summary>
        /// Raised after the cached images were dropped.
        /// </summary>
        public event Action CacheChanged;

        protected abstract TIcon CreateThemedIcon(string resourceId);

        /// <summary>
        /// The image of <paramref name="resourceId"/> for <paramref name="state"/>; a blank placeholder when the icon has no art.
        /// </summary>
        public T GetImage(string resourceId, ThemedIconState state, Color? predeterminedColor = null)
        {
            return GetIcon(resourceId).GetImage(state, predeterminedColor);
        }

        public TIcon GetIcon(string resourceId)
        {
            resourceId ??= string.Empty;
            lock (icons)
            {
                if (!icons.TryGetValue(resourceId, out var icon))
                {
                    icon = CreateThemedIcon(resourceId);
                    icons[resourceId] = icon;
                }

                return icon;
            }
        }

        private void OnThemeChanged()
        {
            lock (icons)
            {
                foreach (var icon in icons.Values)
                {
                    icon.ClearCache();
                }
            }

            CacheChanged?.Invoke();
        }

        public void Dispose()
        {
            themeSubscription?.Dispose();
        }
    }
}
