using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Interfaces.UI;

namespace Velbebex.ViewModels.Helpers
{
    /// <summary>Opens and closes lightboxes through <see cref="LightboxModel"/>.</summary>
    public static class Lightboxes
    {
        public static void Open(ILightboxViewModel viewModel) => LightboxModel.Instance.Open(viewModel);

        /// <summary>Closes the lightbox if it is the one open now.</summary>
        public static void Close(ILightboxViewModel viewModel)
        {
            if (ReferenceEquals(LightboxModel.Instance.Current, viewModel)) LightboxModel.Instance.Close();
        }
    }
}
