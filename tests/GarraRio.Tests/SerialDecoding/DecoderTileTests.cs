/*
 * GTK tests of the serial decoder's tile in the properties sheet, its table toolbar and the
 * new-decoder wizard, each run inside the real main window via MainWindowRun.Run. Each test
 * creates a decoder through the shared SerialDecodingModel with StartNew and FinishEditing, then
 * pumps the GTK loop so the view reflects the model before widgets are looked up. The checks cover
 * the delete icon's colour and the delete action, reuse of the table's row store across decodes,
 * toolbar labels at many window widths, and the name the wizard shows after a protocol choice.
 */
using System.Linq;
using System.Runtime.InteropServices;
using GarraRio.GTK.Controls.Themed;
using GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.SerialDecoding.Wizard.Decoders;
using Xunit;

namespace GarraRio.Tests.SerialDecoding
{
    /// <summary>The decoder tile in the properties sheet of the main window as Program builds it.</summary>
    [Collection("Gtk")]
    public class DecoderTileTests
    {
        [Fact]
        public void The_tiles_delete_button_shows_its_cross_and_removes_the_decoder_and_its_tile()
        {
            MainWindowRun.Run(window =>
            {
                var model = VelbebexIoC.Default.Resolve<SerialDecodingModel>();
                model.StartNew();
                model.FinishEditing();
                MainWindowRun.Pump();
                var tile = MainWindowRun.Find(window, "SerialDecoderGroupView");
                // The tile's first button is taken as its delete button, and its image's pixbuf is
                // read.
                var icon = ((Gtk.Image)MainWindowRun.Descendants(tile).OfType<Gtk.Button>().First().Image).Pixbuf;
                // The theme resource holds the button's normal background colour as a string, and
                // the next line parses it into r, g and b.
                var background = ThemeHelpers.ResolveResource(Theme.Instance.GetFullResourcePath("UpDownButtonNormalBackgroundColor")) as string;
                Assert.True(ThemedIcon<object>.TryParseColor(background, out var r, out var g, out var b));
                // Each pixel's address is the row offset (i / Width × Rowstride) plus the column
                // offset (i % Width × NChannels). Byte 3 is read as alpha, so the first pixel with
                // alpha above 200 is taken as part of the drawn cross.
                var opaque = Enumerable.Range(0, icon.Width * icon.Height)
                    .Select(i => icon.Pixels + (i / icon.Width) * icon.Rowstride + (i % icon.Width) * icon.NChannels)
                    .First(p => Marshal.ReadByte(p, 3) > 200);
                // The summed difference of the three colour bytes from the background must exceed
                // 60, so the cross contrasts with the button behind it.
                Assert.True(System.Math.Abs(Marshal.ReadByte(opaque) - r) + System.Math.Abs(Marshal.ReadByte(opaque, 1) - g) + System.Math.Abs(Marshal.ReadByte(opaque, 2) - b) > 60,
                    "the delete cross is drawn in the button's own background colour");

                MainWindowRun.Click(tile);

                // One click on the tile must remove the decoder from the model and the tile from
                // the window.
                Assert.Empty(model.Decoders);
                Assert.False(MainWindowRun.Has(window, "SerialDecoderGroupView"));
            });
        }

        [Fact]
        public void A_decode_with_the_same_columns_keeps_the_tables_rows_store()
        {
            MainWindowRun.Run(window =>
            {
                var model = VelbebexIoC.Default.Resolve<SerialDecodingModel>();
                model.StartNew();
                model.FinishEditing();
                MainWindowRun.Pump();
                // The first decode fills the table, and its row store is captured after the pump.
                model.DecodeAll();
                MainWindowRun.Pump();
                var tree = MainWindowRun.Descendants(MainWindowRun.Find(window, "SerialDecodingTableView")).OfType<Gtk.TreeView>().First();
                var store = tree.Model;

                model.DecodeAll();
                MainWindowRun.Pump();

                Assert.NotNull(store);
                // A second decode with the same columns must reuse the same TreeModel instance
                // instead of replacing it.
                Assert.Same(store, tree.Model);
            });
        }

        [Fact]
        public void The_tables_toolbar_shows_a_button_text_whole_or_gives_way_to_the_icon()
        {
            MainWindowRun.Run(window =>
            {
                var model = VelbebexIoC.Default.Resolve<SerialDecodingModel>();
                model.StartNew();
                model.FinishEditing();
                MainWindowRun.Pump();
                var table = MainWindowRun.Find(window, "SerialDecodingTableView");

                // A text squeezed below its width broke mid-word ("Column-") and was cut off.
                for (var width = 1000; width <= 1800; width += 20)
                {
                    // Window widths go from 1000 to 1800 in steps of 20, 41 sizes in all. At each
                    // one, every mapped label in a toolbar button must be allocated at least its
                    // natural width including its margins.
                    window.Resize(width, 900);
                    MainWindowRun.Pump();
                    foreach (var label in MainWindowRun.Descendants(table).OfType<ThemedImageLabelButton>().SelectMany(b => MainWindowRun.Descendants(b).OfType<Gtk.Label>()).Where(l => l.IsMapped))
                    {
                        label.GetPreferredWidth(out _, out var natural);
                        Assert.True(label.MarginStart + label.AllocatedWidth + label.MarginEnd >= natural, label.Text + " is squeezed at a window width of " + width);
                    }
                }
            });
        }

        [Fact]
        public void The_wizards_last_page_shows_the_name_of_the_protocol_chosen_on_its_first()
        {
            MainWindowRun.Run(window =>
            {
                var model = VelbebexIoC.Default.Resolve<SerialDecodingModel>();
                model.StartNew();
                MainWindowRun.Pump();
                // StartNew opens the wizard as the current lightbox.
                var wizard = (TabbedLightboxViewModel)LightboxModel.Instance.Current;
                new SerialDecoderChoiceViewModel(model, "I2C").SelectCommand.Execute(null);
                // Two Next steps from the protocol page reach the page that shows the name.
                wizard.NextCommand.Execute(null);
                MainWindowRun.Pump();
                wizard.NextCommand.Execute(null);
                MainWindowRun.Pump();

                // Single requires exactly one mapped name view, the one on the current page.
                var name = MainWindowRun.Descendants(window).Single(w => w.GetType().Name == "SerialDecodingNameOptionView" && w.IsMapped);
                Assert.Equal("I2C 1", MainWindowRun.Descendants(name).OfType<Gtk.Entry>().Single().Text);
                // Cancelling closes the wizard so it does not stay open as the current lightbox.
                wizard.CancelCommand.Execute(null);
            });
        }
    }
}
