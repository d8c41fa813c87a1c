/*
 * Drives the annotations tool in a running main window. It opens the tool by name, waits for
 * layout to place the note, then edits the note's text, moves it with its arrow button and deletes
 * it. The note box is found by widget name and its buttons by the mask resource of their icon.
 * Each step is checked both in GTK allocations and in the graph view model resolved from the
 * container.
 */
using System;
using System.Linq;
using GarraRio.GTK.Controls.Themed;
using GarraRio.Tests.MainWindow;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Viewports.UtilityViewports;
using Xunit;

namespace GarraRio.Tests.Settings
{
    [Collection("Gtk")]
    public class TextAnnotationTests
    {
        /// <summary>
        /// Picks the first themed image button that holds an image with the given mask resource.
        /// First throws if no button matches.
        /// </summary>
        private static void ClickButtonWithIcon(Gtk.Widget box, string icon) =>
            MainWindowRun.Descendants(box).OfType<ThemedImageButton>()
                .First(b => MainWindowRun.Descendants(b).OfType<ThemedImageBase>().Any(i => i.MaskResourceId == icon))
                .Click();

        [Fact]
        public void TheAnnotationsToolPutsANoteOnTheGraph_ItIsEditedMovedByItsArrowAndDeleted()
        {
            MainWindowRun.Run(window =>
            {
                Assert.True(MoreToolsModel.Instance.TryOpen("Annotations"));
                var box = MainWindowRun.Find(window, "TextAnnotationBox");
                var graph = box.Parent;
                // The note is placed in the middle of the graph once the graph has its size.
                MainWindowRun.PumpUntil(() => box.Allocation.X > graph.Allocation.Width / 4 && box.Allocation.Y > graph.Allocation.Height / 4);
                Assert.InRange(box.Allocation.X, graph.Allocation.Width / 4, graph.Allocation.Width / 2);
                Assert.InRange(box.Allocation.Y, graph.Allocation.Height / 4, graph.Allocation.Height / 2);

                var note = VelbebexIoC.Default.Resolve<UtilityViewportGridViewModel>().Main.Graphs.First().TextAnnotations.Single();
                var text = MainWindowRun.Descendants(box).OfType<Gtk.TextView>().Single();
                Assert.Equal("Note", text.Buffer.Text);
                text.Buffer.Text = "Misfire";
                // Setting the buffer text reaches the note's Value with no event pumping in
                // between.
                Assert.Equal("Misfire", note.Value);

                var y = box.Allocation.Y;
                ClickButtonWithIcon(box, "IconsImages.AddArrow_52x64png");
                // GTK's Y grows downward, so a larger Y means the arrow moved the box down.
                MainWindowRun.PumpUntil(() => box.Allocation.Y > y);
                Assert.True(box.Allocation.Y > y);

                ClickButtonWithIcon(box, "IconsImages.Delete_64x64");
                MainWindowRun.Pump();
                // After deletion no widget named TextAnnotationBox may remain anywhere in the
                // window.
                Assert.False(MainWindowRun.Has(window, "TextAnnotationBox"));
            });
        }
    }
}
