using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Velbebex.GarraRio.Model.Maths
{
    /// <summary>
    /// A reference waveform: a copy of a channel's samples at one moment, with its own name,
    /// colour, scale, offset and delay. Saved as a text file (header lines, then one sample a line).
    /// </summary>
    public class ReferenceWaveform
    {
        public ReferenceWaveform(string name, double[] samples, double sampleInterval, string unit)
        {
            Name = name;
            Samples = (double[])(samples ?? Array.Empty<double>()).Clone();
            SampleInterval = sampleInterval;
            Unit = unit ?? "";
        }

        public string Name { get; set; }
        public double[] Samples { get; }
        public double SampleInterval { get; }
        public string Unit { get; }
        public string Colour { get; set; } = "#808080";
        public bool IsVisible { get; set; } = true;
        public bool IsDigital { get; set; }
        public double Scale { get; set; } = 1;
        public double Offset { get; set; }

        /// <summary>Time shift in seconds.</summary>
        public double Delay { get; set; }

        /// <summary>Bottom and top of the source's axis when the reference was made, where it is drawn; NaN for the first channel's axis.</summary>
        public double AxisMin { get; set; } = double.NaN;
        public double AxisMax { get; set; } = double.NaN;

        /// <summary>The samples as drawn: scaled and offset.</summary>
        public double[] DisplaySamples => Samples.Select(v => v * Scale + Offset).ToArray();

        /// <summary>A name is valid when it is non-empty and has no control characters.</summary>
        public static bool IsValidName(string name) =>
            !string.IsNullOrWhiteSpace(name) && name.Length <= 64 && !name.Any(char.IsControl);

        public void Save(string path)
        {
            var sb = new StringBuilder();
            sb.AppendLine("GarraRioReference 1");
            sb.AppendLine("Name\t" + Name);
            sb.AppendLine("Unit\t" + Unit);
            sb.AppendLine("SampleInterval\t" + SampleInterval.ToString("R", CultureInfo.InvariantCulture));
            sb.AppendLine("Colour\t" + Colour);
            sb.AppendLine("Scale\t" + Scale.ToString("R", CultureInfo.InvariantCulture));
            sb.AppendLine("Offset\t" + Offset.ToString("R", CultureInfo.InvariantCulture));
            sb.AppendLine("Delay\t" + Delay.ToString("R", CultureInfo.InvariantCulture));
            sb.AppendLine("Samples\t" + Samples.Length.ToString(CultureInfo.InvariantCulture));
            foreach (var v in Samples) sb.AppendLine(v.ToString("R", CultureInfo.InvariantCulture));
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        public static ReferenceWaveform Load(string path)
        {
            var lines = File.ReadAllLines(path, Encoding.UTF8);
            if (lines.Length < 9 || !lines[0].StartsWith("GarraRioReference", StringComparison.Ordinal))
                throw new InvalidDataException("Not a reference waveform file");
            string Field(int i) => lines[i].Substring(lines[i].IndexOf('\t') + 1);
            double Number(int i) => double.Parse(Field(i), CultureInfo.InvariantCulture);
            int count = int.Parse(Field(8), CultureInfo.InvariantCulture);
            var samples = lines.Skip(9).Take(count).Select(l => double.Parse(l, CultureInfo.InvariantCulture)).ToArray();
            return new ReferenceWaveform(Field(1), samples, Number(3), Field(2))
            {
                Colour = Field(4),
                Scale = Number(5),
                Offset = Number(6),
                Delay = Number(7)
            };
        }
    }
}
