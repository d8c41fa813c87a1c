/*
 * Shows an engine capacity in litres as a single plus/minus value box bound to a
 * VehicleDetailsCapacityLitresViewModel's Litres and Range, stepped by its PreviousValue and
 * NextValue commands. The box is built first, the theme provider second, and Invalidate is called
 * on the view model only after both are in place. The box occupies cell 0,0 with its caption
 * removed, and all created objects go into one CompositeDisposable released by Dispose.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.ReferenceWaveforms;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.VehicleDetails.Properties;
using Rectangle = Cairo.Rectangle;

namespace GarraRioViews
{
    /// <summary>
    /// A group of widgets that create the user interface for the <see cref="Velbebex.ViewModels.VehicleDetails.Properties.VehicleDetailsCapacityLitresViewModel"/> controls
    /// </summary>
    internal sealed class CapacityLitresView : Grid
    {
        readonly VehicleDetailsCapacityLitresViewModel m_ViewModel;
        readonly CompositeDisposable m_CompositeDisposable;
        ThemeCssProvider m_StyleContextExtension;
        LabelledPlusMinusValueBox<VehicleDetailsCapacityLitresViewModel> m_Litres;
        
        public CapacityLitresView(VehicleDetailsCapacityLitresViewModel viewModel)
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

        #region Litres
        /// <summary>
        /// Creates the litres box via the factory overload, aligns it to the start and vertical
        /// centre, registers it for disposal and attaches it as the grid's only child.
        /// </summary>
        private void CreateLabelledPlusMinusValueBox()
        {
            //Create the litres value view  
            m_Litres = CreateLabelledPlusMinusValueBox(vm => vm.Litres, vm => vm.Range, m_ViewModel.PreviousValue, m_ViewModel.NextValue);
            m_Litres.Halign=Align.Start;
            m_Litres.Valign=Align.Center;
            m_CompositeDisposable.Add(m_Litres);
            Attach(m_Litres,0,0,1,1);
        }
        
        #endregion Litres

        /// <summary>
        /// Factory that binds a new value box to an EngineeringNumber member and its range by
        /// expression, passing the previous and next commands straight through.
        /// </summary>
        private LabelledPlusMinusValueBox<VehicleDetailsCapacityLitresViewModel> CreateLabelledPlusMinusValueBox(System.Linq.Expressions.Expression<System.Func<VehicleDetailsCapacityLitresViewModel, EngineeringNumber>> memberExpression, 
            System.Linq.Expressions.Expression<System.Func<VehicleDetailsCapacityLitresViewModel, Range<EngineeringNumber>>> rangeExpression, System.Windows.Input.ICommand previousCommand,
            System.Windows.Input.ICommand nextCommand)
        {
            // The trailing argument 2 is passed on to the box along with the view model, the two
            // expressions and the two commands.
            LabelledPlusMinusValueBox<VehicleDetailsCapacityLitresViewModel> box = new LabelledPlusMinusValueBox<VehicleDetailsCapacityLitresViewModel>(
                false, 0, m_ViewModel, memberExpression, rangeExpression, previousCommand, nextCommand, 2);
            // Holds the plus/minus group at a fixed 192 pixel width regardless of the value shown.
            box.PlusMinusGroup.WidthRequest = 192;
            // A null caption needs no action; a present one is taken out of the box so that no
            // caption text appears.
            if (box.CaptionLabel != null)
            {
                box.Remove(box.CaptionLabel);
            }

            return box;
        }
        
        protected override void Dispose(bool disposing)
        {
            // The collected widgets and provider are released only on a managed dispose, while the
            // base dispose always runs.
            if (disposing)
            {
                m_CompositeDisposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
    
    
}
