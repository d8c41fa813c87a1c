/*
 * Hosts a single choice control for the trigger pulse sources, sized from the panel's width, and
 * binds the panel's sensitivity to IsAvailable. The control and the binding handle share one
 * CompositeDisposable, which Dispose releases.
 */
using Gtk;
using Velbebex.MVVM.GTK;
using Velbebex.MVVM.GTK.Binding;
using Velbebex.ViewModels.Triggers.Properties;
using GarraRio.GTK.Controls;
using System.Reactive.Disposables;

namespace GarraRioViews
{
    internal sealed class PulseSourcePanel : VBox
    {
        #region Public constructors

        public PulseSourcePanel(TriggerPulseSourceViewModel vm, int widthRequest)
            : base(false, 0)
        {
            // WidthRequest is set before BuildLayout, which divides it to size the control.
            WidthRequest = widthRequest;
            viewModel = vm;
            BuildLayout();
            BindViewModel();
            viewModel.Invalidate();
        }

        #endregion Public constructors

        #region Protected methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables?.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected methods

        #region Private methods
        private void BuildLayout()
        {
            Valign = Align.Center;
            Vexpand = false;
            Halign = Align.Fill;
            Hexpand = false;
            // The division is integer division, so a width of 87 gives 21 and a width of 100 gives
            // 25.
            int databaser = WidthRequest / 4;
            sourceControl = new SynchronizedChoiceWrappingMultiStateControl(databaser, 22, 4, viewModel.TriggerSources);
            disposables.Add(sourceControl);
            PackStart(sourceControl, false, false, 0);
        }

        private void BindViewModel()
        {
            // Sensitivity is bound on the whole panel, so an insensitive panel also makes the
            // contained control insensitive.
            disposables.Add(this.AttachPropertyUp(viewModel, () => Sensitive, () => viewModel.IsAvailable));
        }

        #endregion Private methods

        #region Private fields

        private readonly TriggerPulseSourceViewModel viewModel;
        private SynchronizedChoiceWrappingMultiStateControl sourceControl;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        #endregion Private fields
    }
}
