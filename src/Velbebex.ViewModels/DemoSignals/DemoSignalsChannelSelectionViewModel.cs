/*
 * Lists the demo device's channel letters and maps the chosen letter to and from the channel index
 * held by DemoSignalTarget. The target's Changed event is handled on the UI thread. There the list
 * is refilled if needed and the selection is announced again.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.CaptureSupport;

namespace Velbebex.ViewModels.DemoSignals
{
    /// <summary>Which demo channel (A, B, …) the demo signals panel edits.</summary>
    public class DemoSignalsChannelSelectionViewModel : ViewModelBase
    {
        private readonly DemoSignalTarget _target;

        internal DemoSignalsChannelSelectionViewModel(DemoSignalTarget target)
        {
            _target = target;
            _target.Changed += OnChanged;
            Fill();
        }

        public ObservableCollection<string> AvailableChannels { get; } = new ObservableCollection<string>();

        public string SelectedChannel
        {
            get
            {
                var letters = _target.ChannelLetters;
                // An index past the letters gives null; for example, index 2 with letters A and B.
                return _target.Channel < letters.Length ? letters[_target.Channel] : null;
            }
            set
            {
                int index = Array.IndexOf(_target.ChannelLetters, value);
                // A letter not in the list is ignored, and the channel stays as it was.
                if (index >= 0) _target.Channel = index;
            }
        }

        private void Fill()
        {
            var letters = _target.ChannelLetters;
            // Refills only when the number of letters changes.
            if (AvailableChannels.Count == letters.Length) return;
            AvailableChannels.Clear();
            foreach (var l in letters) AvailableChannels.Add(l);
        }

        private void OnChanged(object sender, EventArgs e)
        {
            UiThread.Run(() =>
            {
                // The queued call can run after Dispose, so it checks IsDisposed first.
                if (IsDisposed) return;
                Fill();
                RaisePropertyChanged(nameof(SelectedChannel));
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _target.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
