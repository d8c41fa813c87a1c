using Velbebex.Common.Types.Events;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;

namespace Velbebex.ViewModels.CaptureSupport
{
    /// <summary>Closes the lightbox that is showing, by publishing the closing event the main window listens to.</summary>
    internal static class Lightbox
    {
        public static void Close(Result result = Result.None)
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<IEventPublisher>())
            {
                ioc.Resolve<IEventPublisher>().Publish(LightboxClosingEvent.CreateClosingEvent(result));
            }
        }
    }
}
