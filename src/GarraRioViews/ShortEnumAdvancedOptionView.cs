/*
 * Shows a short enum option as one horizontal multi-state row bound to the view model. The control
 * reads its selection through SelectedValue and its choices through EnumChoices. The constructor
 * builds the row immediately, so multiStateControl is already set by the time Dispose reaches it.
 * Dispose then releases that control before the base view.
 */
using GarraRio.GTK.Controls.MultiState;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using GarraRio.GTK.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace GarraRioViews
{
    internal sealed class ShortEnumAdvancedOptionView : AdvancedOptionViewBase
    {
        #region Fields

        private readonly ShortEnumAdvancedOptionViewModel viewModel;
        private MultiStateListRow<ShortEnumAdvancedOptionViewModel> multiStateControl;

        #endregion

        #region Constructors

        /// <param name="vm">The viewmodel context for the view.</param>
        public ShortEnumAdvancedOptionView(ShortEnumAdvancedOptionViewModel vm) : base(vm)
        {
            // Must be assigned before BuildListRow, because the row control is created against
            // this view model.
            this.viewModel = vm;

            BuildListRow();
        }

        #endregion

        #region Methods

        #region Setup

        /// <summary>
        /// Performs setup of the view and it's children.
        /// </summary>
        public void BuildListRow()
        {

            // The selected value and the choice list are read through these lambdas on every
            // evaluation, not copied here. The control is created with a 22-pixel row height and
            // fills horizontally. It is pinned to the top with a 5-pixel top margin, matching the
            // other option views.
            this.multiStateControl = new MultiStateListRow<ShortEnumAdvancedOptionViewModel>(this.viewModel,
                                                                                             vm => vm.SelectedValue,
                                                                                             vm => vm.EnumChoices,
                                                                                             null, null,
                                                                                             MultiStateListOrientation.Horizontal,
                                                                                             null, true, 3, -1, -1, true, true, 0)
            {
                Halign = Gtk.Align.Fill,
                Hexpand = true,
                Valign = Gtk.Align.Start,
                RowHeight = 22,
                MarginTop = 5
            };

            Add(multiStateControl);
            ShowAll();
        }

        #endregion

        #region Disposables

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Relies on BuildListRow having run, which the constructor guarantees.
                this.multiStateControl.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #endregion
    }
}
