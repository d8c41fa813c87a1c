namespace Velbebex.GarraRio.Model.Settings
{
    /// <summary>One command of a keyboard shortcut configuration with its key binding, e.g. "Ctrl+S".</summary>
    public sealed class ShortcutDefinition
    {
        public ShortcutDefinition(string category, string name, string binding)
        {
            Category = category;
            Name = name;
            Binding = binding;
        }

        /// <summary>The group the command is listed under, e.g. "Capture".</summary>
        public string Category { get; }

        /// <summary>The command, e.g. "StartStopCapture"; also the key of its action.</summary>
        public string Name { get; }

        /// <summary>The key sequence in the form the keyboard service takes, e.g. "Ctrl+S".</summary>
        public string Binding { get; }
    }
}
