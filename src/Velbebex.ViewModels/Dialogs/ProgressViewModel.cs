using System;
using System.Windows.Input;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Progress of a piece of work: title and message keys, the fraction done (0 to 1), Finish
    /// when the work is done, and a cancel command that asks the work to stop.
    /// </summary>
    public class ProgressViewModel : MessageViewModelBase
    {
        private double _current;
        private bool _isCancelled;

        public ProgressViewModel(string title, string message)
            : base(title, message)
        {
            CancelCommand = new RelayCommand(() =>
            {
                IsCancelled = true;
                HasFinished = true;
            });
        }

        /// <summary>Fraction done, kept between 0 and 1.</summary>
        public double Current
        {
            get => _current;
            set => SetProperty(ref _current, Math.Max(0.0, Math.Min(1.0, value)));
        }

        public bool IsCancelled
        {
            get => _isCancelled;
            private set => SetProperty(ref _isCancelled, value);
        }

        public ICommand CancelCommand { get; }

        /// <summary>The work is done; the dialog closes.</summary>
        public override void Finish()
        {
            Current = 1.0;
            base.Finish();
        }
    }
}
