/*
 * Shows an engine capacity in cubic inches as one plus/minus value box bound to a
 * VehicleDetailsCapacityCubicInchesViewModel. The constructor first builds the box, bound to
 * CubicInches and Range, with the view model's PreviousValue and NextValue commands passed in. It
 * then creates the theme provider, and only once both exist does it call Invalidate on the view
 * model. The box, with its caption stripped, sits alone in cell 0,0 of the grid, and everything
 * created is added to one CompositeDisposable that Dispose releases.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.ReferenceWaveforms;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.VehicleDetails.Properties;
using GarraRioViews;
using Rectangle = Cairo.Rectangle;

namespace GarraRio.GTK.VehicleDetails
{
    /// <summary>
    /// A group of widgets that create the user interface for the <see cref="Velbebex.ViewModels.VehicleDetails.Properties.VehicleDetailsCapacityCubicInchesViewModel"/> controls
    /// </summary>
    public class VehicleDetailsCapacityCubicInchesView : Grid
    {
        readonly VehicleDetailsCapacityCubicInchesViewModel m_ViewModel;
        readonly CompositeDisposable m_CompositeDisposable;
        ThemeCssProvider m_StyleContextExtension;
        LabelledPlusMinusValueBox<VehicleDetailsCapacityCubicInchesViewModel> m_CubicInches;
        
        public VehicleDetailsCapacityCubicInchesView(VehicleDetailsCapacityCubicInchesViewModel viewModel)
        {
            m_ViewModel = viewModel;
            m_CompositeDisposable = new CompositeDisposable();
            CreateLabelledPlusMinusValueBox();
            InitaliseStyling();
            m_ViewModel.Invalidate();
        }

        private void InitaliseStyling()
        {
            string css =
                @"
.bordered_box {
  border: 1px solid {{TextBoxEnabledBorderColor}};
  border-radius: {{$noneCornerRadius}};
  background-color: {{DialogBackgroundColor}};
}

.entry_normal_text {
  font-size: {{$mediumFont}};
  font-stretch: ultra-condensed;
  color: {{MainWindowForegroundColor}};
  padding: 1px;
}
.entry_normal_text:selected {
  background-color: {{TextBoxEnabledBorderColor}};
  color: {{CalculatorTextBoxFontColor}};
}
";
            m_StyleContextExtension = new ThemeCssProvider(css);
            m_CompositeDisposable.Add(m_StyleContextExtension);
        }

        #region CubicInches
        /// <summary>
        /// Builds the cubic inches box through the factory overload below. It aligns the box to the
        /// start and vertical centre of its cell, then attaches it to the only grid cell.
        /// </summary>
        private void CreateLabelledPlusMinusValueBox()
        {
            //Create the cubic inches value view  
            m_CubicInches = CreateLabelledPlusMinusValueBox(vm => vm.CubicInches, vm => vm.Range, m_ViewModel.PreviousValue, m_ViewModel.NextValue);
            m_CubicInches.Halign=Align.Start;
            m_CubicInches.Valign=Align.Center;
            m_CompositeDisposable.Add(m_CubicInches);
            Attach(m_CubicInches,0,0,1,1);
        }
        
        #endregion CubicInches

        /// <summary>
        /// Factory for a value box bound by expression to an EngineeringNumber and its Range, with
        /// the previous and next commands handed to the box unchanged.
        /// </summary>
        private LabelledPlusMinusValueBox<VehicleDetailsCapacityCubicInchesViewModel> CreateLabelledPlusMinusValueBox(System.Linq.Expressions.Expression<System.Func<VehicleDetailsCapacityCubicInchesViewModel, EngineeringNumber>> memberExpression, 
            System.Linq.Expressions.Expression<System.Func<VehicleDetailsCapacityCubicInchesViewModel, Range<EngineeringNumber>>> rangeExpression, System.Windows.Input.ICommand previousCommand,
            System.Windows.Input.ICommand nextCommand)
        {
            LabelledPlusMinusValueBox<VehicleDetailsCapacityCubicInchesViewModel> box = new LabelledPlusMinusValueBox<VehicleDetailsCapacityCubicInchesViewModel>(
                false, 0, m_ViewModel, memberExpression, rangeExpression, previousCommand, nextCommand);
            // Fixes the plus/minus group at 192 pixels wide, so the control keeps one width in the
            // row.
            box.PlusMinusGroup.WidthRequest = 192;
            // The caption label may be absent. When it is present it is removed so only the value
            // control shows; when it is null there is nothing to remove.
            if (box.CaptionLabel != null)
            {
                box.Remove(box.CaptionLabel);
            }

            return box;
        }
        
        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose releases the collected box and theme provider; the base class
            // is disposed in both cases.
            if (disposing)
            {
                m_CompositeDisposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
    
    
}
