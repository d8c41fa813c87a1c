using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>
    /// Writes each capture's measurement values as one CSV row, until the time limit or the capture
    /// limit is reached. A limit of zero means no limit.
    /// </summary>
    public class MeasurementLogger
    {
        private DateTime _started;
        private int _rows;
        private bool _headerWritten;

        public string FilePath { get; set; }
        public TimeSpan TimeLimit { get; set; }
        public int CaptureLimit { get; set; }
        public int RowsWritten => _rows;

        /// <summary>True once a limit is reached; no more rows are written until <see cref="Restart"/>.</summary>
        public bool IsFinished =>
            (CaptureLimit > 0 && _rows >= CaptureLimit) ||
            (TimeLimit > TimeSpan.Zero && _rows > 0 && DateTime.Now - _started >= TimeLimit);

        public void Restart()
        {
            _rows = 0;
            _headerWritten = false;
        }

        /// <summary>Appends a row; returns whether it was written.</summary>
        public bool Log(IReadOnlyList<ActiveMeasurement> measurements, IReadOnlyList<string> channelNames)
        {
            if (string.IsNullOrEmpty(FilePath) || IsFinished) return false;
            if (_rows == 0) _started = DateTime.Now;
            var directory = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            using (var writer = new StreamWriter(FilePath, _headerWritten))
            {
                if (!_headerWritten)
                {
                    writer.WriteLine("Time," + string.Join(",", measurements.Select(m =>
                        Quote(ChannelName(channelNames, m.ChannelIndex) + " " + m.Definition.Name))));
                    _headerWritten = true;
                }

                writer.WriteLine(DateTime.Now.ToString("o", CultureInfo.InvariantCulture) + "," +
                                 string.Join(",", measurements.Select(m => m.Statistics.Value.ToString("R", CultureInfo.InvariantCulture))));
            }

            _rows++;
            return true;
        }

        private static string ChannelName(IReadOnlyList<string> names, int index) =>
            names != null && index >= 0 && index < names.Count ? names[index] : ((char)('A' + index)).ToString();

        private static string Quote(string s) => "\"" + s.Replace("\"", "\"\"") + "\"";
    }
}
