/*
 * Shows a total power value as a calculator entry beside a horizontal row of unit choices, both
 * bound to one TotalPowerViewModel. The constructor builds the widgets before styling them,
 * because CreateStyle themes the entry held in m_TotalPowerView, which must already exist. Every
 * child widget, the theme provider and the removal of the click handler are collected in one
 * CompositeDisposable, so disposing the view releases them together.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.MultiState;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.VehicleDetails;
using Velbebex.Common.Types.Ranges;
using Velbebex.Services.Engineering;
using GarraRioViews;
using Rectangle = Cairo.Rectangle;

namespace GarraRio.GTK.VehicleDetails
{
    public class TotalPowerView : Grid
    {
        readonly TotalPowerViewModel m_ViewModel;
        /// <summary>
        /// Holds everything that has to be released with this view; Dispose empties it only when
        /// disposing is true.
        /// </summary>
        readonly CompositeDisposable m_CompositeDisposable;
        private CalculatorEntry<TotalPowerViewModel> m_TotalPowerView;
        
        
        public TotalPowerView(TotalPowerViewModel viewModel)
        {
            m_ViewModel = viewModel;
            m_CompositeDisposable = new CompositeDisposable();
            CreateUI();
            CreateStyle();
        }

        private void CreateUI()
        {
            ColumnHomogeneous=true;
            // Binds the entry to TotalPower, with TotalPowerRange as its range expression and
            // PositionType.Bottom passed through to the control.
            m_TotalPowerView = new CalculatorEntry<TotalPowerViewModel>(m_ViewModel, vm => vm.TotalPower, vm => vm.TotalPowerRange, PositionType.Bottom);
            m_CompositeDisposable.Add(m_TotalPowerView);
            
            // Wrapping the entry in an EventBox lets a mouse release anywhere on it be caught
            // here; MarginRight leaves a 5 pixel gap before the units row.
            var eventBox = new EventBox() {Child = m_TotalPowerView, MarginRight = 5};
            eventBox.ButtonReleaseEvent += OnEventBoxButtonRelease;
            // Registering the unsubscription as a disposable ends the handler's life together with
            // the view.
            m_CompositeDisposable.Add(Disposable.Create(() => eventBox.ButtonReleaseEvent -= OnEventBoxButtonRelease));
            
            var totalPowerUnits = new MultiStateListRow<TotalPowerViewModel>(m_ViewModel, vm => vm.Units, vm => vm.UnitsChoices, "VehicleDetails.TotalPowerUnit.{0}", null, MultiStateListOrientation.Horizontal);
            m_CompositeDisposable.Add(totalPowerUnits);
            
            // The entry spans columns 0 and 1 and the units row takes column 2; because
            // ColumnHomogeneous is set, the entry gets two thirds of the width.
            Attach(eventBox,0,0,2,1);
            Attach(totalPowerUnits, 2, 0, 1, 1);
        }

        private void OnEventBoxButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            // Only button 1 opens the popup; releases of any other button do nothing.
            if (args.Event.Button == 1)//left mouse
            {
                m_TotalPowerView.ShowPopup();
            }
        }

        private void CreateStyle()
        {
            string css =
                @"
.bordered_box {
  border: 1px solid {{TextBoxEnabledBorderColor}};
  border-radius: {{$normalCornerRadius}};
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
            var styleContext = new ThemeCssProvider(css);
            styleContext.ThemeWidget(m_TotalPowerView, new[] { "bordered_box", "entry_normal_text" }, false);
            m_CompositeDisposable.Add(styleContext);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_CompositeDisposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
