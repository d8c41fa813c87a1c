using System.Linq;
using GarraRio.Tests.MainWindow;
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
