/*
 * Drives the manage section of the references panel. It mirrors the model's reference list as
 * choice items whose click selects a reference, and exposes a properties view model for the
 * selection plus Save and Remove commands that can run only while a reference is selected. Every
 * model Changed event runs Rebuild and then refreshes IsManageEnabled and both commands'
 * can-execute state, so the section follows selection, renames, additions and removals made
 * anywhere. Disposing detaches from the model and disposes the properties view model and every
 * object handed to ShouldDispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// The manage section: a button per reference waveform to select it, its properties, Save
    /// (to a file) and Remove.
    /// </summary>
    public class ReferenceWaveformManageSectionViewModel : ViewModelBase
    {
        private readonly ReferenceWaveformsModel _model;
        private readonly SynchronizedCollection<SynchronizedChoiceItemViewModelBase> _choices = new SynchronizedCollection<SynchronizedChoiceItemViewModelBase>();
        /// <summary>
        /// Objects registered through ShouldDispose, with nulls skipped; they are disposed in
        /// Dispose, in the order they were added.
        /// </summary>
        private readonly List<IDisposable> _owned = new List<IDisposable>();
        private readonly RelayCommand _save;
        private readonly RelayCommand _remove;

        public ReferenceWaveformManageSectionViewModel(ReferenceWaveformsModel model)
        {
            _model = model;
            ReferenceWaveformPropertiesVm = new ReferenceWaveformPropertiesViewModel(model);
            _save = new RelayCommand(Save, () => IsManageEnabled);
            // Removes whatever is selected when the command runs, not what was selected at
            // construction.
            _remove = new RelayCommand(() => _model.Remove(_model.Selected), () => IsManageEnabled);
            _model.Changed += OnChanged;
            Rebuild();
        }

        /// <summary>Asks for the file to save a reference to; set by the start-up code that owns the dialogs.</summary>
        public static Func<string, string> ShowSaveDialog { get; set; } = ReferenceWaveformFileChooser.ChooseSave;

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> ReferenceWaveformChoices => _choices;

        public ReferenceWaveformPropertiesViewModel ReferenceWaveformPropertiesVm { get; }

        public bool IsManageEnabled => _model.Selected != null;

        public ICommand SaveCommand => _save;
        public ICommand RemoveCommand => _remove;

        /// <summary>Disposes the object together with this view model.</summary>
        public void ShouldDispose(IDisposable disposable)
        {
            if (disposable != null) _owned.Add(disposable);
        }

        /// <summary>Saves the selected reference to a file.</summary>
        public void SaveTo(string path) => _model.Selected?.Save(path);

        /// <summary>
        /// Does nothing without a selection. It suggests the reference name plus ".refwave" as the
        /// file, and saves only when the dialog returns a non-empty path, so a cancelled dialog
        /// (null or empty) writes nothing.
        /// </summary>
        private void Save()
        {
            if (_model.Selected == null) return;
            var path = ShowSaveDialog?.Invoke(_model.Selected.Name + ".refwave");
            if (!string.IsNullOrEmpty(path)) SaveTo(path);
        }

        /// <summary>
        /// Keeps the existing items when the model's names, in order, equal the items' names, and
        /// then only refreshes their selected state. For example, items A, B with references A, B
        /// just refresh, while renaming B to C or adding D clears and recreates every item.
        /// </summary>
        private void Rebuild()
        {
            var names = _choices.Select(c => c.Name).ToList();
            var wanted = _model.References.Select(r => r.Name).ToList();
            if (names.SequenceEqual(wanted))
            {
                foreach (var c in _choices.OfType<MeasurementSourceItemViewModel>()) c.Refresh();
                return;
            }

            _choices.Clear();
            // Iterates a copied list of the references.
            foreach (var reference in _model.References.ToList())
            {
                var r = reference;
                _choices.Add(new MeasurementSourceItemViewModel(r.Name, () => _model.Selected == r, () =>
                {
                    // Selecting through an item raises Changed, which comes back through OnChanged
                    // and takes the refresh path of Rebuild.
                    _model.Selected = r;
                    _model.RaiseChanged();
                }));
            }
        }

        private void OnChanged(object sender, EventArgs e)
        {
            Rebuild();
            RaisePropertyChanged(nameof(IsManageEnabled));
            _save.RaiseCanExecuteChanged();
            _remove.RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _model.Changed -= OnChanged;
                ReferenceWaveformPropertiesVm.Dispose();
                foreach (var d in _owned) d.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
