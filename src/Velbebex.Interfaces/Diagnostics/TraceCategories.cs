namespace Velbebex.Interfaces.Diagnostics
{
    /// <summary>The category names the program's trace lines use (the last argument of ReactiveTracer.WriteLine).</summary>
    public static class TraceCategories
    {
        public const string Application = "Application";
        public const string MainWindow = "MainWindow";
        public const string Files = "Files";
        public const string Device = "Device";
        public const string Watchdog = "Watchdog";
        public const string SingleInstance = "SingleInstance";
        public const string MessageBox = "MessageBox";
        public const string Analytics = "Analytics";
    }
}
