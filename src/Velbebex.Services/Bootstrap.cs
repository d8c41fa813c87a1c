/*
 * Fills the shared IoC container with default implementations of the image, render target,
 * keyboard, analytics, message and fullscreen services. Each one is registered only when its
 * interface has no registration yet.
 */
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Interfaces.Analytics;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Analytics;
using Velbebex.Services.Drawing;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.Messaging;
using Velbebex.Services.Viewports;

namespace Velbebex.Services
{
    /// <summary>
    /// Registers the toolkit-independent services. It runs after the front end's own
    /// registrations, so a service the front end has already registered is left as it is.
    /// </summary>
    public static class Bootstrap
    {
        public static void RegisterTypes()
        {
            var container = VelbebexIoC.Default;
            // Each check is made per interface, so a front end may replace any one service and
            // keep the rest of these defaults.
            if (!container.IsRegistered<IImageFactory>())
            {
                container.Register<IImageFactory, ImageFactory>();
            }

            if (!container.IsRegistered<IRenderTargetFactory>())
            {
                container.Register<IRenderTargetFactory, RenderTargetFactory>();
            }

            if (!container.IsRegistered<IKeyboardService>())
            {
                container.Register<IKeyboardService, KeyboardService>();
            }

            if (!container.IsRegistered<IAnalytics>())
            {
                // Analytics goes through a factory, so resolving IAnalytics returns whatever
                // AnalyticsReporter.Analytics holds when the container calls the factory, not a
                // new instance.
                container.Register<IAnalytics>().Factory(_ => AnalyticsReporter.Analytics);
            }

            if (!container.IsRegistered<IMessageService>())
            {
                container.Register<IMessageService, MessageService>();
            }

            if (!container.IsRegistered<IFullscreenModeService>())
            {
                container.Register<IFullscreenModeService, FullscreenModeService>();
            }
        }
    }
}
