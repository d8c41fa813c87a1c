using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.Themed;
using GarraRio.Tests.Framework;
using Velbebex.ViewModels.Annotations;
using Xunit;

namespace GarraRio.Tests.Settings
{
    [Collection("Gtk")]
    public class TextAnnotationTests
    {
        private static IEnumerable<Gtk.Widget> Descendants(Gtk.Widget widget) =>
            new[] { widget }.Concat((widget as Gtk.Container)?.Children.SelectMany(Descendants) ?? Enumerable.Empty<Gtk.Widget>());

        [Fact]
        public void TheBoxShowsTheLoadedTextAndDeleteRemovesTheAnnotation()
        {
            GtkFixture.Init();
            var annotations = new ObservableCollection<TextAnnotationViewModel>();
            var note = new TextAnnotationViewModel(annotations, "Misfire here");
            annotations.Add(note);
            var boxType = typeof(ZOrderControlManager).Assembly.GetType("GarraRioViews.TextAnnotationBox", true);
            var box = (Gtk.Widget)Activator.CreateInstance(boxType, note, new ZOrderControlManager());
            var graph = new Gtk.Layout(null, null) { WidthRequest = 600, HeightRequest = 400 };
            var window = new Gtk.Window("annotation");
            window.Add(graph);
            graph.Put(box, 10, 10);
            window.ShowAll();

            Assert.Equal("Misfire here", Descendants(box).OfType<Gtk.TextView>().Single().Buffer.Text);
            Descendants(box).OfType<ThemedImageButton>()
                .First(b => Descendants(b).OfType<ThemedImageBase>().Any(i => i.MaskResourceId == "IconsImages.Delete_64x64"))
                .Click();

            Assert.Empty(annotations);
            window.Destroy();
        }
    }
}
