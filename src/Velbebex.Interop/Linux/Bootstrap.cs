using Velbebex.Common.Localisation;
using Velbebex.MVVM.IoC;

namespace Velbebex.Interop.Linux
{
    /// <summary>
    /// Registers the Linux implementations of platform services that the front end has not
    /// registered itself.
    /// </summary>
    public static class Bootstrap
    {
        public static void RegisterTypes()
        {
            var container = VelbebexIoC.Default;
            if (!container.IsRegistered<ISystemLocaleResolver>())
            {
                container.Register<ISystemLocaleResolver, LinuxSystemLocaleResolver>();
            }
        }
    }
}
