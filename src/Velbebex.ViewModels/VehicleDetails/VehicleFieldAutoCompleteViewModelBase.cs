using System.Collections.Generic;
using System.Linq;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// Base of an auto-complete list for one vehicle details field: choosing an entry sets the
    /// field; a typed entry can be added (and is chosen).
    /// </summary>
    public abstract class VehicleFieldAutoCompleteViewModelBase : AutoCompleteListBoxViewModelBase
    {
        private bool _updating;

        protected VehicleFieldAutoCompleteViewModelBase(VehicleDetailsDraft draft, string field)
        {
            Draft = draft ?? new VehicleDetailsDraft();
            Field = field;
            Draft.FieldChanged += OnDraftChanged;
        }

        public VehicleDetailsDraft Draft { get; }

        /// <summary>The field the list sets.</summary>
        public string Field { get; }

        /// <summary>Fills the list and chooses the field's value.</summary>
        protected void Refresh(IEnumerable<string> names)
        {
            _updating = true;
            try
            {
                var list = names.ToList();
                var value = Draft[Field];
                if (value.Length > 0 && !list.Contains(value)) list.Add(value);
                SetItems(list.Select(n => new AutoCompleteListBoxListItem(n)));
                SelectByName(value.Length > 0 ? value : null);
            }
            finally
            {
                _updating = false;
            }
        }

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            if (!_updating) Draft[Field] = item?.Name;
        }

        /// <summary>Follows the field; derived lists may also follow other fields.</summary>
        protected virtual void OnDraftChanged(string field)
        {
            if ((field == null || field == Field) && (SelectedItem?.Name ?? string.Empty) != Draft[Field])
            {
                _updating = true;
                try
                {
                    if (Draft[Field].Length > 0 && ItemSource.All(i => i.Name != Draft[Field]))
                        ItemSource.Add(new AutoCompleteListBoxListItem(Draft[Field]));
                    SelectByName(Draft[Field].Length > 0 ? Draft[Field] : null);
                }
                finally
                {
                    _updating = false;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Draft.FieldChanged -= OnDraftChanged;
            base.Dispose(disposing);
        }
    }
}
