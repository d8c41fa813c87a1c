using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Services.Dialogs;

namespace Velbebex.ViewModels.CaptureSupport
{
    /// <summary>Closes the lightbox that is showing through <see cref="LightboxModel"/>, which publishes the closing event the main window listens to.</summary>
    internal static class Lightbox
    {
        public static void Close(Result result = Result.None)
        {
            LightboxModel.Instance.Close(result);
        }
    }
}
