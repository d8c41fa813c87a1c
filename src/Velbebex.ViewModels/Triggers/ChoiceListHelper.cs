using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>
    /// Keeps a bound list of choice names equal to a wanted list, changing it only when they differ
    /// (so the button rows are not rebuilt on every setting change).
    /// </summary>
    public static class ChoiceListHelper
    {
        public static void Sync(ObservableCollection<string> target, IEnumerable<string> wanted)
        {
            List<string> list = wanted.ToList();
            if (target.SequenceEqual(list))
            {
                return;
            }
            target.Clear();
            foreach (string item in list)
            {
                target.Add(item);
            }
        }
    }
}
