/*
 * Reports a configured theme that is always ThemeSetting.Default: the observable emits that one
 * value to each subscriber and then completes.
 */
using Velbebex.Services.Themes;
using System;
using System.Reactive.Linq;

namespace GarraRioViews
{
    internal sealed class NativeThemeResolver : INativeThemeResolver
    {
        private readonly IObservable<ThemeSetting> configuredTheme = Observable.Return(ThemeSetting.Default);

        public IObservable<ThemeSetting> ConfiguredTheme => configuredTheme;
    }
}
