using System;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Velbebex.Common.Helpers;
using Velbebex.Common.Types.Configuration;
using Velbebex.Common.Types.Keyboard;
using Velbebex.Common.Types.Platform;
using Velbebex.GarraRio.Gui;
using Velbebex.Helpers.Extensions;
using Velbebex.Interfaces.UI;
using Velbebex.Services.Helpers;
using Velbebex.Services.RepeatInput;
using Xunit;
using static Velbebex.Helpers.Extensions.Ellipsis;

namespace GarraRio.Tests.Common
{
    public class FoundationHelpersTests
    {
        [Fact]
        public void SaveOptionsTakeTheFilterAndItsFirstExtension()
        {
            var dialog = new FakeSaveDialog();
            FileDialogs.SetCommonOptions(dialog);
            FileDialogs.SetSaveOptions(dialog, "CSV files (*.csv)|*.csv|Text (*.txt)|*.txt", "/tmp");

            Assert.Equal("CSV files (*.csv)|*.csv|Text (*.txt)|*.txt", dialog.Filter);
            Assert.Equal(1, dialog.FilterIndex);
            Assert.Equal("csv", dialog.DefaultExt);
            Assert.Equal("/tmp", dialog.InitialDirectory);
            Assert.True(dialog.OverwritePrompt);
            Assert.True(dialog.CheckPathExists);
        }

        [Fact]
        public void EllipsisCutsAtTheChosenPlaceAndKeepsOneMarker()
        {
            Assert.Equal("abcde…", "abcdef".RemoveCharsFromString(EllipsisPosition.End, 1));
            Assert.Equal("abcd…", "abcde…".RemoveCharsFromString(EllipsisPosition.End, 1));
            Assert.Equal("…cdef", "abcdef".RemoveCharsFromString(EllipsisPosition.Start, 2));
            Assert.Equal("ab…ef", "abc…ef".RemoveCharsFromString(EllipsisPosition.Middle, 1));
            Assert.Equal("…", "…".RemoveCharsFromString(EllipsisPosition.End, 1));
        }

        [Fact]
        public void FitStringCutsUntilTheTextFits()
        {
            var fitted = "abcdefghij".GenericFitString(5, s => s.Length, 10, _ => 1, EllipsisPosition.End);

            Assert.Equal("abcd…", fitted);
        }

        [Fact]
        public void ScrollOffsetCentresABandThatFitsAndStaysInRange()
        {
            Assert.Equal(150, ScrollHelper.OffsetToShow(200, 300, 200, 1000));
            Assert.Equal(0, ScrollHelper.OffsetToShow(10, 20, 200, 1000));
            Assert.Equal(800, ScrollHelper.OffsetToShow(950, 990, 200, 1000));
            Assert.Equal(100, CommonUiHelper.GetYOffsetScrollValueBetweenWidgets(100, 500, 200, 1000));
        }

        [Fact]
        public void SamplesTextShowsTheFilteredNumberOnlyWhenItDiffers()
        {
            var plain = SamplesHelper.GetSamplesString(1000000, 1000000);
            var filtered = SamplesHelper.GetSamplesString(1000000, 500000);

            Assert.Equal("1 MS", plain);
            Assert.Equal("1 MS (500 kS)", filtered);
        }

        [Fact]
        public void SettingsAreWrittenAndReadBack()
        {
            var file = Path.Combine(Path.GetTempPath(), "GarraRioTests-" + Guid.NewGuid().ToString("N"), "Settings.txt");
            var settings = new Settings(file);
            string changed = null;
            using (settings.Changed.Subscribe(new Observer(n => changed = n)))
            {
                settings.Set("Persistence.DecayTime", 250);
                settings.Set("Theme", DialogResults.OK);
            }

            var again = new Settings(file);
            Assert.Equal("Theme", changed);
            Assert.Equal(250, again.Get<int>("Persistence.DecayTime"));
            Assert.Equal(DialogResults.OK, again.Get("Theme", DialogResults.None));
            Assert.Equal(7, again.Get("Missing", 7));
            Directory.Delete(Path.GetDirectoryName(file), true);
        }

        private sealed class Observer : IObserver<string>
        {
            private readonly Action<string> _next;

            public Observer(Action<string> next) => _next = next;

            public void OnNext(string value) => _next(value);

            public void OnError(Exception error) { }

            public void OnCompleted() { }
        }

        private sealed class FakeSaveDialog : ISaveFileDialog
        {
            public bool AddExtension { get; set; }
            public bool CheckFileExists { get; set; }
            public bool CheckPathExists { get; set; }
            public string DefaultExt { get; set; }
            public bool DereferenceLinks { get; set; }
            public string FileName { get; set; }
            public string[] FileNames { get; set; }
            public string Filter { get; set; }
            public int FilterIndex { get; set; }
            public string InitialDirectory { get; set; }
            public bool RestoreDirectory { get; set; }
            public string Title { get; set; }
            public bool ValidateNames { get; set; }
            public bool CreatePrompt { get; set; }
            public bool OverwritePrompt { get; set; }

            public DialogResults ShowDialog(object owner) => DialogResults.Cancel;
        }
    }
}
