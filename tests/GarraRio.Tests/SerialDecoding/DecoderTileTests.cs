using System.Linq;
using GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.IoC;
using Xunit;

namespace GarraRio.Tests.SerialDecoding
{
    /// <summary>The decoder tile in the properties sheet of the main window as Program builds it.</summary>
    [Collection("Gtk")]
    public class DecoderTileTests
    {
        [Fact]
        public void The_tiles_delete_button_removes_the_decoder_and_its_tile()
        {
            MainWindowRun.Run(window =>
            {
                // The tile is the job here, not live decoding: capture stops first, so the sheet is not
                // rebuilt under the test by every new buffer.
                VelbebexIoC.Default.Resolve<CaptureSession>().Engine.Stop();
                var model = VelbebexIoC.Default.Resolve<SerialDecodingModel>();
                model.StartNew();
                model.FinishEditing();
                MainWindowRun.Pump();
                var tile = MainWindowRun.Find(window, "SerialDecoderGroupView");

                MainWindowRun.Click(tile);

                Assert.Empty(model.Decoders);
                Assert.False(MainWindowRun.Has(window, "SerialDecoderGroupView"));
            });
        }
    }
}
