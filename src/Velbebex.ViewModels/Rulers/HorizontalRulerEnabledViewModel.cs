/*
 * Exposes the time-ruler mode of a RulersModel for binding. Mode reads and writes the model's
 * TimeRulers directly, and TimeRulers' Changed event re-raises Mode so the view follows changes
 * made anywhere.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Rulers
{
    /// <summary>The time rulers of the view: off, one ruler, or both.</summary>
    public class HorizontalRulerEnabledViewModel : ViewModelBase
    {
        private readonly RulersModel _model;
        private bool _available = true;

        public HorizontalRulerEnabledViewModel(RulersModel model)
        {
            _model = model;
            // Unsubscribed in Dispose, so the model holds no handler of a disposed view model.
            _model.TimeRulers.Changed += OnChanged;
        }

        public ObservableCollection<string> Choices { get; } = new ObservableCollection<string> { "Off", "First", "Both" };

        public string Mode
        {
            get => _model.TimeRulers.Mode;
            // No notification is raised here; the view learns of the new mode only through
            // OnChanged.
            set => _model.TimeRulers.Mode = value;
        }

        /// <summary>The kind of view the rulers belong to (Scope or Spectrum), for the title.</summary>
        public string ViewportType { get; set; } = "Scope";

        public bool Available
        {
            get => _available;
            set => SetProperty(ref _available, value);
        }

        private void OnChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(Mode));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.TimeRulers.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
