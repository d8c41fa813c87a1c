// Stand-in for the maker's feedback web service, which cannot be had here: each piece of feedback is
// appended to Feedback.txt in the settings folder, and no network is used.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Velbebex.GarraRio.Model.Settings
{
    /// <summary>
    /// Stand-in for the feedback web service: feedback from the user is appended to Feedback.txt
    /// in the settings folder.
    /// </summary>
    public sealed class FeedbackModel
    {
        private static readonly Lazy<FeedbackModel> _instance = new Lazy<FeedbackModel>(() => new FeedbackModel());
        private string _file;

        public static FeedbackModel Instance => _instance.Value;

        /// <summary>The file feedback is written to.</summary>
        public string File
        {
            get => _file ?? SettingsFolder.File("Feedback.txt");
            set => _file = value;
        }

        /// <summary>Appends the feedback with its time and kind; returns whether it was written.</summary>
        public bool Send(string kind, string text)
        {
            var entry = new StringBuilder()
                .Append('[').Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).Append("] ")
                .AppendLine(string.IsNullOrEmpty(kind) ? "Feedback" : kind)
                .AppendLine(text ?? string.Empty)
                .AppendLine();
            try
            {
                var directory = Path.GetDirectoryName(File);
                if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
                System.IO.File.AppendAllText(File, entry.ToString());
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                System.Diagnostics.Trace.WriteLine("Feedback not written: " + e.Message);
                return false;
            }
        }
    }
}
