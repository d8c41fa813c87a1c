/*
 * Binds the navigator's thumbnail size as one of three fixed text choices, stored directly on the
 * session's navigator.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>Small, Medium or Large thumbnails.</summary>
    public class ThumbnailSizeViewModel : ViewModelBase
    {
        private readonly CaptureSession _session;

        public ThumbnailSizeViewModel(CaptureSession session)
        {
            _session = session;
        }

        public ObservableCollection<string> AvailableChoices { get; } = new ObservableCollection<string> { "Small", "Medium", "Large" };

        public string CurrentSize
        {
            get => _session.Navigator.ThumbnailSize;
            set
            {
                // Null and unchanged values are ignored, so choosing the same size again raises
                // nothing. Otherwise the size is stored and CurrentSize is raised. The value is
                // not checked against AvailableChoices.
                if (value == null || value == _session.Navigator.ThumbnailSize) return;
                _session.Navigator.ThumbnailSize = value;
                RaisePropertyChanged();
            }
        }
    }
}
