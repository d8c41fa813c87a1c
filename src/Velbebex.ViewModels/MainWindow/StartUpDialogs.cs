using System;
using System.Collections.Generic;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The dialogs that start-up shows once the main window and the start-up file are open (such
    /// as the usage-statistics notice). Each area adds its own; they are shown in the order added.
    /// </summary>
    public static class StartUpDialogs
    {
        private static readonly List<Action> _registered = new List<Action>();

        public static IReadOnlyList<Action> Registered
        {
            get
            {
                lock (_registered)
                {
                    return _registered.ToArray();
                }
            }
        }

        public static void Add(Action show)
        {
            lock (_registered)
            {
                _registered.Add(show);
            }
        }
    }
}
