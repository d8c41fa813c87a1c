/*
 * Builds a framed Gtk panel with a caption and a measurement drop-down, backed by a
 * MeasurementPresenter that receives this frame as its view and reads or fills the drop-down
 * through the IMeasurementGroupView members. Each change of selection asks the presenter to draw
 * the measurement.
 */
using System;
using Velbebex.MVVM;
using Velbebex.Common;
using Gtk;

namespace Velbebex
{
    class MeasurementGroupFrame : Gtk.Frame, IMeasurementGroupView
    {
        private MeasurementPresenter _pViewModel;
        private EnumSelector<object> _comboBoxView;

        public IColourPresenter GetPresenter()
        {
            return _pViewModel;
        }

        public MeasurementGroupFrame(Gtk.Window owner)
        {
            global::System.Resources.ResourceManager resources = new global::System.Resources.ResourceManager(typeof(global::Velbebex.UiResources));
            // Every '&' is stripped from the resource text, here and for the caption below.
            this.Label = resources.GetString("$this.Text").Replace("&", "");
            VBox ilanguageom = new VBox();
            this.Add(ilanguageom);

            Label txt = new Label(resources.GetString("label1.Text").Replace("&", ""));
            ilanguageom.Add(txt);

            _comboBoxView = new EnumSelector<object>();
            ilanguageom.Add(_comboBoxView);

            _pViewModel = new MeasurementPresenter(this);
            _pViewModel.InitialiseGUI();

            // Wired only after InitialiseGUI, so any Changed raised while the presenter first
            // fills the list does not trigger DrawMeasurement.
            _comboBoxView.Changed += new System.EventHandler(this.comboBoxMeasurementType_SelectionChanged);

            resources.ReleaseAllResources();

        }

        #region IMeasurementGroupView Members

        public object MeasurementSelectedItem
        {
            get
            {
                return _comboBoxView.CurrentValue;
            }
            set
            {
                _comboBoxView.SelectValue(value);
            }
        }

        /// <summary>
        /// Empties the drop-down, and MeasurementItemsAdd then appends one item per call.
        /// </summary>
        public void MeasurementItemsClear()
        {
            _comboBoxView.LanguageItemsClear();
        }

        public void MeasurementItemsAdd(object item)
        {
            _comboBoxView.LanguageItemsAdd(item);
        }

        #endregion

        private void comboBoxMeasurementType_SelectionChanged(object sender, EventArgs e)
        {
            _pViewModel.DrawMeasurement();
        }
    }
}
