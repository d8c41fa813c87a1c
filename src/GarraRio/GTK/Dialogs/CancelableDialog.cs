using System.Windows.Input;
using Gtk;

namespace GarraRio.GTK.Dialogs
{
    /// <summary>
    /// Represents a UI dialog that can be cancelled with an inbuilt method.
    /// </summary>
    public abstract class CancelableDialog : OneButtonDialog
    {
        private ICommand _cancelCommand;

        /// <summary>
        /// New instance of a dialog.
        /// </summary>
        /// <param name="owner">The owner of the dialog.</param>
        /// <param name="cancelCommand">THe command to run when cancelled.</param>
        protected CancelableDialog(Window owner, ICommand cancelCommand) : base(owner, cancelCommand, "CommonTerms.Cancel")
        {
            // The command is kept so FinalCall can run it. The null-conditional call means a null
            // command simply does nothing.
            _cancelCommand = cancelCommand;
        }
        /// <summary>
        /// Calls the final method to cancel.
        /// </summary>
        protected override void FinalCall()
        {
            _cancelCommand?.Execute(null);
        }
    }
}
