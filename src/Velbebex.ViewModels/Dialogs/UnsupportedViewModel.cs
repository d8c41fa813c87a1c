using System.Windows.Input;
using Velbebex.GarraRio.Model.MainWindow;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// A lightbox notice that something is not supported on this system (such as printing away
    /// from Linux). Closing it closes the lightbox.
    /// </summary>
    public class UnsupportedViewModel : ViewModelBase, ILightboxViewModel
    {
        public UnsupportedViewModel()
            : this("Not supported", "This feature is not supported on this system.")
        {
        }

        public UnsupportedViewModel(string title, string content)
        {
            Title = title;
            Content = content;
            CloseCommand = new RelayCommand(Close);
        }

        public string Title { get; }

        public string Content { get; }

        public ICommand CloseCommand { get; }

        private void Close()
        {
            if (ReferenceEquals(LightboxModel.Instance.Current, this))
            {
                LightboxModel.Instance.Close();
            }
            Dispose();
        }
    }
}
