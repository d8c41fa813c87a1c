namespace Velbebex.GarraRio.Reactive.SaveLoad
{
    /// <summary>
    /// What to load and how: the file's path, and whether the load shows its progress.
    /// </summary>
    public sealed class LoadFileSettings
    {
        private LoadFileSettings(string path, bool showProgress)
        {
            Path = path;
            ShowProgress = showProgress;
        }

        public string Path { get; }

        public bool ShowProgress { get; }

        /// <summary>Settings to load the file at <paramref name="path"/>, showing progress or not.</summary>
        public static LoadFileSettings CreateFromProgress(string path, bool showProgress)
        {
            return new LoadFileSettings(path, showProgress);
        }

        public override string ToString() => Path;
    }
}
