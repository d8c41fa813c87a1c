using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration;
using Velbebex.ViewModels.SerialDecoding.Wizard.Decoders;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace Velbebex.ViewModels
{
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the serial decoding model (decoders decode the capture buffers when they
        /// change), the wizard pages' view models, and the "SerialDecoding" tool's open action,
        /// which starts a new decoder in the wizard.
        /// </summary>
        static partial void RegisterSerialModels()
        {
            var ioc = VelbebexIoC.Default;
            if (ioc.IsRegistered<SerialDecodingModel>())
            {
                return;
            }

            var buffers = ioc.IsRegistered<CaptureSession>() ? ioc.Resolve<CaptureSession>().Buffers : null;
            var model = new SerialDecodingModel(buffers);
            ioc.RegisterInstance(model);
            ioc.Register<SerialDecodingDecodersViewModel>();
            ioc.Register<SerialDecodingConfigurationViewModel>();
            ioc.Register<SerialDecodingDisplayViewModel>();
            MoreToolsModel.Instance.RegisterOpenAction("SerialDecoding", () => model.StartNew());
        }
    }
}
