/*
 * Provides one button per standard shape. Its command stores the shape on the shared model and
 * regenerates the buffer. IsSelected is recomputed whenever the model raises Changed. Each item
 * subscribes in its constructor and unsubscribes only on Dispose, so the owner must dispose it to
 * release the model's reference.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Standard
{
    /// <summary>One standard shape button; selecting it regenerates the buffer.</summary>
    public class AwgWaveShapeItemViewModel : ViewModelBase
    {
        private readonly AwgEditorModel _model;

        public AwgWaveShapeItemViewModel(AwgEditorModel model, DemoWaveType shape)
        {
            _model = model;
            WaveShapeType = shape;
            Select = new RelayCommand(() =>
            {
                // The shape is stored first so that GenerateStandard runs with it already set.
                _model.Shape = shape;
                _model.GenerateStandard();
            });
            // Removed in Dispose; until then the model's event keeps this item reachable.
            _model.Changed += OnChanged;
        }

        public DemoWaveType WaveShapeType { get; }

        public bool IsSelected => _model.Shape == WaveShapeType;

        public ICommand Select { get; }

        /// <summary>
        /// Every Changed event raises IsSelected whatever the cause, so all sibling buttons re-read
        /// the shared Shape and only the matching one reports true.
        /// </summary>
        private void OnChanged(object sender, EventArgs e) => RaisePropertyChanged(nameof(IsSelected));

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
