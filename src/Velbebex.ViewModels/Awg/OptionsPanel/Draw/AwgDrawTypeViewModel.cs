/*
 * Two commands set the model's DrawType, and FreeSelected and LineSelected are read back from the
 * model. Every model change calls Invalidate, so both flags also follow draw-type changes made
 * elsewhere. The graph reads the same DrawType to decide whether a press draws free-hand or waits
 * for a line.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Awg.OptionsPanel.Draw
{
    /// <summary>Free-hand or line drawing.</summary>
    public class AwgDrawTypeViewModel : ViewModelBase
    {
        private readonly AwgEditorModel _model;

        public AwgDrawTypeViewModel(AwgEditorModel model)
        {
            _model = model;
            // The commands only write the model; the selection flags update through the Changed
            // subscription, not here.
            SelectFree = new RelayCommand(() => _model.DrawType = AwgDrawType.Free);
            SelectLine = new RelayCommand(() => _model.DrawType = AwgDrawType.Line);
            _model.Changed += OnChanged;
        }

        public ICommand SelectFree { get; }

        public ICommand SelectLine { get; }

        public bool FreeSelected => _model.DrawType == AwgDrawType.Free;

        public bool LineSelected => _model.DrawType == AwgDrawType.Line;

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        /// <summary>
        /// Detaches from the model so it no longer calls Invalidate on a disposed panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) _model.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
