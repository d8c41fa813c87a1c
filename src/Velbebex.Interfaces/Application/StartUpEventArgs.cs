using System;

namespace Velbebex.Interfaces.Application
{
    /// <summary>The command-line arguments of a launch.</summary>
    public class StartUpEventArgs : EventArgs
    {
        public StartUpEventArgs(string[] args)
        {
            Args = args ?? new string[0];
        }

        /// <summary>The arguments, never null.</summary>
        public string[] Args { get; }
    }
}
