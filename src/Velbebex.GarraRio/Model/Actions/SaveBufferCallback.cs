using System;
using System.Globalization;
using System.IO;
using System.Text;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.Actions
{
    /// <summary>
    /// Saves the buffer as a text file (time and one column per channel) at its location: either
    /// a new numbered file each time, or the same file overwritten.
    /// </summary>
    public class SaveBufferCallback : ActionCallback
    {
        private string _location;
        private ActionSavePreference _preference = ActionSavePreference.NewFile;
        private int _counter;

        public SaveBufferCallback() : base(ActionCallbackType.Save)
        {
        }

        /// <summary>The file path (for new files, the base name that a number is added to).</summary>
        public string Location { get => _location; set => SetProperty(ref _location, value); }

        public ActionSavePreference Preference { get => _preference; set => SetProperty(ref _preference, value); }

        /// <summary>The path of the last file written, or null.</summary>
        public string LastSavedPath { get; private set; }

        public override bool Execute(ActionContext context, ActionsModel model)
        {
            CaptureBuffer buffer = context?.Buffer ?? model?.LatestBuffer;
            if (buffer == null || string.IsNullOrWhiteSpace(Location))
            {
                return false;
            }
            string path = NextPath();
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(path, ToText(buffer));
            LastSavedPath = path;
            return true;
        }

        /// <summary>The buffer as text: a header, then "time,A,B,..." per sample (invariant culture).</summary>
        public static string ToText(CaptureBuffer buffer)
        {
            StringBuilder text = new StringBuilder();
            text.Append("Time (s)");
            for (int ch = 0; ch < buffer.Samples.Length; ch++)
            {
                if (buffer.Samples[ch] != null)
                {
                    text.Append(',').Append((char)('A' + ch));
                }
            }
            text.AppendLine();
            for (int i = 0; i < buffer.SampleCount; i++)
            {
                text.Append(((i - buffer.TriggerIndex) * buffer.SampleInterval).ToString("R", CultureInfo.InvariantCulture));
                foreach (float[] channel in buffer.Samples)
                {
                    if (channel != null)
                    {
                        text.Append(',').Append(i < channel.Length ? channel[i].ToString("R", CultureInfo.InvariantCulture) : string.Empty);
                    }
                }
                text.AppendLine();
            }
            return text.ToString();
        }

        private string NextPath()
        {
            if (Preference == ActionSavePreference.Overwrite)
            {
                return Location;
            }
            string directory = Path.GetDirectoryName(Location) ?? string.Empty;
            string name = Path.GetFileNameWithoutExtension(Location);
            string extension = Path.GetExtension(Location);
            string path;
            do
            {
                _counter++;
                path = Path.Combine(directory, name + "_" + _counter.ToString(CultureInfo.InvariantCulture) + extension);
            }
            while (File.Exists(path));
            return path;
        }
    }
}
