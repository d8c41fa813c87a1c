/*
 * Drives the five editor mode buttons from the model's single Mode value. Each command writes one
 * mode, and each Selected flag compares Mode with one value. While Mode is any of these five,
 * exactly one flag is true. The view model follows the model's Changed event from construction
 * until Dispose.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Awg.Toolbar
{
    /// <summary>The editor mode buttons: Standard, Draw, FromChannel, BitStream and Edit.</summary>
    public class AwgInteractionModeViewModel : ViewModelBase
    {
        private readonly AwgEditorModel _model;

        public AwgInteractionModeViewModel(AwgEditorModel model)
        {
            _model = model;
            // Each command writes its mode directly; the flags update only when the model raises
            // Changed afterwards.
            SelectStandardMode = new RelayCommand(() => _model.Mode = AwgInteractionMode.Standard);
            SelectDrawMode = new RelayCommand(() => _model.Mode = AwgInteractionMode.Draw);
            SelectFromChannelMode = new RelayCommand(() => _model.Mode = AwgInteractionMode.FromChannel);
            SelectBitStreamMode = new RelayCommand(() => _model.Mode = AwgInteractionMode.BitStream);
            SelectEditMode = new RelayCommand(() => _model.Mode = AwgInteractionMode.Edit);
            // Removed in Dispose; without disposing, the model's event keeps this object
            // reachable.
            _model.Changed += OnChanged;
        }

        public ICommand SelectStandardMode { get; }

        public ICommand SelectDrawMode { get; }

        public ICommand SelectFromChannelMode { get; }

        public ICommand SelectBitStreamMode { get; }

        public ICommand SelectEditMode { get; }

        public bool StandardModeSelected => _model.Mode == AwgInteractionMode.Standard;

        public bool DrawModeSelected => _model.Mode == AwgInteractionMode.Draw;

        public bool FromChannelModeSelected => _model.Mode == AwgInteractionMode.FromChannel;

        public bool BitStreamModeSelected => _model.Mode == AwgInteractionMode.BitStream;

        public bool EditModeSelected => _model.Mode == AwgInteractionMode.Edit;

        /// <summary>
        /// Invalidate is called on every model change, whatever changed. The flags therefore also
        /// follow a Mode set from outside these commands.
        /// </summary>
        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
