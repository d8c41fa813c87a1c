/*
 * Builds a framed Gtk panel holding a language drop-down and a check box, and drives both through
 * a LanguagePresenter created with this frame as its view. The presenter reads and fills the
 * drop-down through the ILanguageSelector members below. Toggling the check box makes the
 * presenter repopulate the list using the check box state, and changing the selection asks the
 * presenter to update the selected culture.
 */
using System;
using Velbebex.MVVM;
using Velbebex.Common;
using Gtk;

namespace Velbebex
{
  class LanguageGroupFrame : global::Gtk.Frame, ILanguageSelector
  {
        private LanguagePresenter _pViewModel;
        private EnumSelector<object> _comboBoxLanguages;
        private CheckButton _missingFontLanguages;

        public IColourPresenter GetPresenter()
        {
            return _pViewModel;
        }

        public LanguageGroupFrame(Gtk.Window owner)
        {
            global::System.Resources.ResourceManager resources = new global::System.Resources.ResourceManager(typeof(global::Velbebex.UiResources));
            // Every '&' is stripped from the resource text before it becomes the frame label, and
            // the check box text below is treated the same way.
            this.Label = resources.GetString("$this.Text").Replace("&", "");
            VBox ilanguageom = new VBox();
            this.Add(ilanguageom);

            _comboBoxLanguages = new EnumSelector<object>();
            ilanguageom.PackStart(_comboBoxLanguages, false, false, 0);

            _missingFontLanguages = new CheckButton(resources.GetString("checkBoxMissingLanguages.Text").Replace("&", ""));
            _missingFontLanguages.Toggled += new System.EventHandler(this._checkBoxMissingGraticuleLanguages_CheckedChanged);
            ilanguageom.PackStart(_missingFontLanguages, false, false, 0);

            // The presenter is created only after both widgets exist, because it is handed this
            // frame and PopulateGraticuleComboBoxes runs straight away.
            _pViewModel = new LanguagePresenter(this, new MessageBoxAdapter(owner));
            _pViewModel.PopulateGraticuleComboBoxes();
            // Changed is wired after the first population, so any Changed raised while the list is
            // first filled does not call UpdateSelectedCultureInfo.
            _comboBoxLanguages.Changed += new System.EventHandler(this._comboBoxLanguages_SelectedIndexChanged);

            // Strings already read from the resource manager stay usable after its cached resource
            // sets are released here.
            resources.ReleaseAllResources();

        }

    private void _checkBoxMissingGraticuleLanguages_CheckedChanged(object sender, System.EventArgs e)
    {
      _pViewModel.PopulateGraticuleComboBoxes(_missingFontLanguages.Active);
    }

        private void _comboBoxLanguages_SelectedIndexChanged(object sender, EventArgs e)
        {
            _pViewModel.UpdateSelectedCultureInfo();
        }
        #region ILanguageSelector Members
       

        public void AddLanguage(object item)
        {
            _comboBoxLanguages.LanguageItemsAdd(item);
        }

        

        public void ClearLanguages()
        {
            _comboBoxLanguages.LanguageItemsClear();
        }

        public bool LanguageGroupVisible
        {
            set
            {
                this.Visible = value;
            }
        }

        
        public bool MissingFontLanguages
        {
            get
            {
                return _missingFontLanguages.Active;
            }
        }

        public object SelectedLanguage
        {
            get
            {
                return _comboBoxLanguages.CurrentValue;
            }
            set
            {
                _comboBoxLanguages.SelectValue(value);
            }
        }
        #endregion
    }

}
