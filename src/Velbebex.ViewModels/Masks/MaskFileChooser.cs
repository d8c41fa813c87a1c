using System;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// Asks for a mask file to open or save. The main window's file dialogs register the two
    /// choosers (as named Func&lt;string&gt; instances "Masks.ChooseOpen" / "Masks.ChooseSave");
    /// without them nothing is chosen.
    /// </summary>
    public static class MaskFileChooser
    {
        public const string OpenName = "Masks.ChooseOpen";
        public const string SaveName = "Masks.ChooseSave";

        public static string ChooseOpen() => Choose(OpenName);

        public static string ChooseSave() => Choose(SaveName);

        private static string Choose(string name)
        {
            var ioc = VelbebexIoC.Default;
            return ioc.IsRegistered<Func<string>>(name) ? ioc.Resolve<Func<string>>(name)?.Invoke() : null;
        }
    }
}
