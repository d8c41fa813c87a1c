using System.Windows.Input;
using Velbebex.GarraRio.Model.Settings;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Feedback
{
    /// <summary>
    /// The feedback prompt: Yes sends the feedback (the web service is a stand-in that writes it
    /// to Feedback.txt in the settings folder; no network is used), No does not; "do not show
    /// again" is kept with the preferences.
    /// </summary>
    public class FeedbackDialogViewModel : ViewModelBase
    {
        private readonly FeedbackModel _feedback;
        private readonly PreferencesModel _preferences;
        private bool _doNotShowAgain;
        private string _text;

        public FeedbackDialogViewModel(FeedbackModel feedback, PreferencesModel preferences, string text = null)
        {
            _feedback = feedback ?? FeedbackModel.Instance;
            _preferences = preferences ?? PreferencesModel.Instance;
            _doNotShowAgain = _preferences.FeedbackDoNotShowAgain;
            _text = text ?? "The user agreed to send feedback.";
            YesCommand = new RelayCommand(() =>
            {
                Sent = _feedback.Send("Feedback", Text);
                Close();
            });
            NoCommand = new RelayCommand(Close);
        }

        public string DialogHeader => "CommonTerms.SendFeedback";

        public string Message => "CommonTerms.SendFeedbackMessage";

        /// <summary>The feedback written when the user says Yes.</summary>
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value ?? string.Empty);
        }

        public bool DoNotShowAgain
        {
            get => _doNotShowAgain;
            set => SetProperty(ref _doNotShowAgain, value);
        }

        /// <summary>Whether the feedback was written.</summary>
        public bool Sent { get; private set; }

        public ICommand YesCommand { get; }

        public ICommand NoCommand { get; }

        private void Close() => _preferences.FeedbackDoNotShowAgain = DoNotShowAgain;
    }
}
