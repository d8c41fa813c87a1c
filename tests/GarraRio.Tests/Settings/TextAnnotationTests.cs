using System.Collections.ObjectModel;
using Velbebex.ViewModels.Annotations;
using Xunit;

namespace GarraRio.Tests.Settings
{
    public class TextAnnotationTests
    {
        [Fact]
        public void DeleteRemovesTheAnnotationFromTheGraph()
        {
            var annotations = new ObservableCollection<TextAnnotationViewModel>();
            var note = new TextAnnotationViewModel(annotations, "Misfire here");
            annotations.Add(note);

            note.DeleteAnnotation.Execute(null);

            Assert.Empty(annotations);
        }
    }
}
