/*
 * Holds the formula text of the maths channel being edited, stored on the model's Editing channel,
 * and a cursor selection that the insert buttons and Backspace act on. Every formula change raises
 * notifications for Formula and IsFormulaValid, then FormulaChanged. Insert and Backspace rewrite
 * the text first and only then move the selection, because the selection setters clamp against the
 * current text length.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor
{
    /// <summary>
    /// The formula text of the maths channel being edited, checked as typed (IsFormulaValid), with
    /// the selection that insertions replace, Backspace and Clear.
    /// </summary>
    public class MathsFormulaEntryViewModel : ViewModelBase
    {
        private readonly MathsModel _model;
        private int _selectionStart;
        private int _selectionLength;

        public MathsFormulaEntryViewModel(MathsModel model)
        {
            _model = model;
            // The cursor starts at the end of any existing formula.
            _selectionStart = Formula.Length;
            BackspaceCommand = new RelayCommand(Backspace);
            ClearFormulaCommand = new RelayCommand(() =>
            {
                Formula = string.Empty;
                SelectionStart = 0;
                SelectionLength = 0;
            });
        }

        public string Formula
        {
            get => _model.Editing?.Formula ?? string.Empty;
            set
            {
                // With no channel being edited, writes are dropped; an unchanged value raises
                // nothing.
                if (_model.Editing == null || value == _model.Editing.Formula) return;
                _model.Editing.Formula = value ?? string.Empty;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsFormulaValid));
                FormulaChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsFormulaValid => FormulaParser.IsValid(Formula);

        public int SelectionStart
        {
            get => _selectionStart;
            // Clamped to the range from 0 to the formula length.
            set => SetProperty(ref _selectionStart, Math.Max(0, Math.Min(Formula.Length, value)));
        }

        public int SelectionLength
        {
            get => _selectionLength;
            // Clamped so that start plus length never passes the end of the text; when setting
            // both, set SelectionStart first, because this clamp reads the stored start.
            set => SetProperty(ref _selectionLength, Math.Max(0, Math.Min(Formula.Length - _selectionStart, value)));
        }

        public string MathsChannelKnowledgeBaseLink => "ContextHelp.MathsChannelWizard";

        public ICommand BackspaceCommand { get; }
        public ICommand ClearFormulaCommand { get; }

        /// <summary>Raised after every change of the formula text.</summary>
        public event EventHandler FormulaChanged;

        /// <summary>Replaces the selection with the text and puts the cursor after it.</summary>
        public void Insert(string text)
        {
            var formula = Formula;
            int start = Math.Min(_selectionStart, formula.Length);
            int length = Math.Min(_selectionLength, formula.Length - start);
            // Example: formula a+b with start 1 and length 1, inserting * gives a*b, and the
            // cursor lands at 2, just after the inserted text.
            Formula = formula.Substring(0, start) + text + formula.Substring(start + length);
            SelectionLength = 0;
            SelectionStart = start + text.Length;
        }

        /// <summary>Clears the view model's state after the edited channel changes.</summary>
        public void Reload()
        {
            // The fields are set directly, bypassing the clamping setters, so the cursor goes to
            // the end of the newly edited channel's formula with nothing selected.
            _selectionStart = Formula.Length;
            _selectionLength = 0;
            Invalidate();
        }

        private void Backspace()
        {
            var formula = Formula;
            int start = Math.Min(_selectionStart, formula.Length);
            // A selection is deleted whole and the cursor stays at its start. Without one, the
            // character before the cursor is removed. At position 0 with nothing selected, nothing
            // happens.
            if (_selectionLength > 0)
            {
                Formula = formula.Remove(start, Math.Min(_selectionLength, formula.Length - start));
                SelectionLength = 0;
                SelectionStart = start;
            }
            else if (start > 0)
            {
                Formula = formula.Remove(start - 1, 1);
                SelectionStart = start - 1;
            }
        }
    }
}
