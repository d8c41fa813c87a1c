using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Controls.Items;

namespace Velbebex.ViewModels.SignalGenerator
{
    /// <summary>One picture button of a choice list (wave type, sweep type, trigger type).</summary>
    public abstract class SignalGeneratorChoiceViewModelBase : ViewModelBase, IChoiceItem
    {
        private readonly Func<bool> _isSelected;

        protected SignalGeneratorChoiceViewModelBase(string titleResourceId, string imageResourceId, Func<bool> isSelected, Action select)
        {
            TitleResourceId = titleResourceId;
            ImageResourceId = imageResourceId;
            _isSelected = isSelected;
            Select = new RelayCommand(select);
        }

        public string TitleResourceId { get; }

        public string ImageResourceId { get; }

        public bool IsSelected => _isSelected();

        public ICommand Select { get; }

        /// <summary>The wave picture for a name, the sine picture when the theme has none.</summary>
        public static string ImageFor(string name)
        {
            var file = "SignalGenerator_" + name + "_216x136";
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "images", file + ".png");
            return "IconsImages." + (System.IO.File.Exists(path) ? file : "SignalGenerator_Sine_216x136");
        }
    }
}
