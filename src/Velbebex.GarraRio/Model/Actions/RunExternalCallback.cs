using System;
using System.Diagnostics;
using System.IO;

namespace Velbebex.GarraRio.Model.Actions
{
    /// <summary>
    /// Starts an external program with its arguments, only while external code is allowed.
    /// In the arguments, "%file%" stands for the last file a save callback wrote and "%source%"
    /// for the event's source.
    /// </summary>
    public class RunExternalCallback : ActionCallback
    {
        private string _appLocation;
        private string _arguments;

        public RunExternalCallback() : base(ActionCallbackType.RunExternal)
        {
        }

        public string AppLocation { get => _appLocation; set => SetProperty(ref _appLocation, value); }

        public string Arguments { get => _arguments; set => SetProperty(ref _arguments, value); }

        /// <summary>The last process started, or null.</summary>
        public Process LastProcess { get; private set; }

        public override bool Execute(ActionContext context, ActionsModel model)
        {
            if (model == null || !model.AllowExternalCode || string.IsNullOrWhiteSpace(AppLocation) || !File.Exists(AppLocation))
            {
                return false;
            }
            string arguments = (Arguments ?? string.Empty)
                .Replace("%file%", model.LastSavedPath ?? string.Empty)
                .Replace("%source%", context?.Source ?? string.Empty);
            ProcessStartInfo start = new ProcessStartInfo(AppLocation, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(AppLocation)) ?? string.Empty
            };
            LastProcess = Process.Start(start);
            return LastProcess != null;
        }
    }
}
