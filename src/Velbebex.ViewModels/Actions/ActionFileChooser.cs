using System;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.Actions
{
    /// <summary>
    /// Asks for a file for a callback (where to save, which sound or program to use). The main
    /// window's file dialogs register the choosers as named Func&lt;string, string&gt; instances
    /// ("Actions.ChooseOpen", "Actions.ChooseSave"), which take the current path and return the
    /// chosen one; without them nothing is chosen.
    /// </summary>
    public static class ActionFileChooser
    {
        public const string OpenName = "Actions.ChooseOpen";
        public const string SaveName = "Actions.ChooseSave";

        public static string ChooseOpen(string current) => Choose(OpenName, current);

        public static string ChooseSave(string current) => Choose(SaveName, current);

        private static string Choose(string name, string current)
        {
            var ioc = VelbebexIoC.Default;
            return ioc.IsRegistered<Func<string, string>>(name) ? ioc.Resolve<Func<string, string>>(name)?.Invoke(current) : null;
        }
    }
}
