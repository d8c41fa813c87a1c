using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// Base of the view models of the vehicle details dialogs: each shows fields of one
    /// <see cref="VehicleDetailsDraft"/> and follows its changes.
    /// </summary>
    public abstract class VehicleDetailsViewModelBase : ViewModelBase
    {
        protected VehicleDetailsViewModelBase(VehicleDetailsDraft draft)
        {
            Draft = draft ?? new VehicleDetailsDraft();
            Draft.FieldChanged += OnDraftChanged;
        }

        public VehicleDetailsDraft Draft { get; }

        /// <summary>
        /// Called after a field of the draft changed (null: all); by default re-raises every property
        /// but those holding view models, which stay the same (a view rebuilds what they show).
        /// </summary>
        protected virtual void OnDraftChanged(string field)
        {
            foreach (var property in GetType().GetProperties())
            {
                if (property.GetIndexParameters().Length == 0 && !typeof(ViewModelBase).IsAssignableFrom(property.PropertyType))
                    RaisePropertyChanged(property.Name);
            }
        }

        /// <summary>A choice list of the given names.</summary>
        protected static ObservableCollection<string> Choices(IEnumerable<string> names) => new ObservableCollection<string>(names);

        /// <summary>The field's choice, or the first choice when the field is empty.</summary>
        protected string Choice(string field, ObservableCollection<string> choices)
        {
            var value = Draft[field];
            return value.Length > 0 || choices.Count == 0 ? value : choices[0];
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Draft.FieldChanged -= OnDraftChanged;
            base.Dispose(disposing);
        }
    }
}
