/*
 * Builds a recent-file tile: the file's name, a Load command that passes the path to the open
 * callback, and an icon drawn once in the constructor. CreateIcon loads the file's first capture
 * buffer, renders it as a 96-pixel square scope picture, and reorders its colour bytes for the
 * tile. If loading or drawing fails, the failure goes to the trace log and a plain icon is
 * returned instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Files;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs.File.RecentFiles
{
    /// <summary>A recent file's tile: its name, a picture of its first buffer, and Load, which opens it.</summary>
    public class RecentFileItemViewModel : ViewModelBase
    {
        public const int IconSize = 96;

        private readonly Action<string> _open;
        private IImage _icon;

        public RecentFileItemViewModel(string path, Action<string> open)
        {
            Path = path;
            _open = open;
            LoadCommand = new RelayCommand(() => _open?.Invoke(Path));
            _icon = CreateIcon(path);
        }

        public string Path { get; }

        public string FileName => System.IO.Path.GetFileName(Path);

        /// <summary>A picture of the file's first buffer (blank when it has none).</summary>
        public IImage Icon
        {
            get => _icon;
            private set => SetProperty(ref _icon, value);
        }

        public ICommand LoadCommand { get; }

        private static IImage CreateIcon(string path)
        {
            CaptureBuffer buffer = null;
            try
            {
                // Only I/O, access and file-format errors are caught here; any other exception
                // still reaches the caller.
                buffer = WaveformFileFormat.LoadFirstBuffer(path);
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is FormatException || e is OverflowException)
            {
                System.Diagnostics.Trace.WriteLine("No picture of " + path + ": " + e.Message);
            }

            if (buffer != null)
            {
                try
                {
                    var image = new GraphRenderer().Render(buffer, IconSize, IconSize, new ZoomState(), InstrumentKind.Scope,
                        Math.Max(buffer.Duration / GraphRenderer.HorizontalDivisions, 1e-9));
                    // The tile turns the picture from the images' B, G, R, A order to GTK's R, G, B, A.
                    var data = image.GetPixelData();
                    // Steps 4 bytes at a time and stops before a trailing partial pixel.
                    for (int i = 0; i + 3 < data.Length; i += 4) (data[i], data[i + 2]) = (data[i + 2], data[i]);
                    return image;
                }
                catch (Exception e) when (!(e is OutOfMemoryException))
                {
                    System.Diagnostics.Trace.WriteLine("No picture of " + path + ": " + e.Message);
                }
            }

            var pixels = new byte[IconSize * IconSize * 4];
            // Every byte set to 255 gives opaque white in R, G, B, A order.
            for (int i = 0; i < pixels.Length; i++) pixels[i] = 0xFF;
            return new RgbaImage(IconSize, IconSize, pixels);
        }
    }
}
