/*
 * Turns the editing decoder's between-rulers flag into two commands and two mirrored booleans for
 * a pair of on/off buttons. Both commands go through Set, which writes to the model's Editing
 * object and then calls Invalidate. The ruler view choice is held only in this view model, and its
 * list has the single entry "Scope".
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>Decode between the time rulers only (on/off), and which view the rulers belong to.</summary>
    public class SerialDecodingTimeRulersViewModel : ViewModelBase
    {
        private readonly SerialDecodingModel _model;
        private string _currentView = "Scope";

        public SerialDecodingTimeRulersViewModel(SerialDecodingModel model)
        {
            _model = model;
            SetOn = new RelayCommand(() => Set(true));
            SetOff = new RelayCommand(() => Set(false));
        }

        public ICommand SetOn { get; }

        public ICommand SetOff { get; }

        /// <summary>
        /// With no Editing object this reads false, so IsOff then reads true.
        /// </summary>
        public bool IsOn => _model.Editing?.BetweenRulers == true;

        public bool IsOff => !IsOn;

        public ObservableCollection<string> Views { get; } = new ObservableCollection<string> { "Scope" };

        public string CurrentView
        {
            get => _currentView;
            set => SetProperty(ref _currentView, value);
        }

        private void Set(bool on)
        {
            // Without an Editing object both commands do nothing and call nothing, so the buttons
            // keep showing off.
            if (_model.Editing == null) return;
            _model.Editing.BetweenRulers = on;
            // Invalidate runs only after the write, so anything it refreshes reads the new flag.
            Invalidate();
        }
    }
}
