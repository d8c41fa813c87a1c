using System;
using System.IO;

namespace Velbebex.GarraRio.Model.MainWindow
{
    /// <summary>
    /// State of the running program that the main window shows and the areas set: the file open
    /// now (for the title) and whether the toolbox is busy (which asks before closing).
    /// </summary>
    public sealed class ApplicationStateModel
    {
        private static readonly Lazy<ApplicationStateModel> _instance = new Lazy<ApplicationStateModel>(() => new ApplicationStateModel());
        private string _filePath;
        private bool _toolboxBusy;

        public static ApplicationStateModel Instance => _instance.Value;

        public event Action FilePathChanged;
        public event Action ToolboxBusyChanged;

        /// <summary>The path of the file open now, or null when none is.</summary>
        public string FilePath
        {
            get => _filePath;
            set
            {
                if (_filePath == value) return;
                _filePath = value;
                FilePathChanged?.Invoke();
            }
        }

        /// <summary>The file name of <see cref="FilePath"/>, or an empty string.</summary>
        public string FileName => string.IsNullOrEmpty(_filePath) ? string.Empty : Path.GetFileName(_filePath);

        /// <summary>Whether the toolbox is busy with work that closing the program would lose.</summary>
        public bool ToolboxBusy
        {
            get => _toolboxBusy;
            set
            {
                if (_toolboxBusy == value) return;
                _toolboxBusy = value;
                ToolboxBusyChanged?.Invoke();
            }
        }
    }
}
