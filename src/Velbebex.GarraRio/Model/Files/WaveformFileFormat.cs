/*
 * Saves a whole waveform file as one XML tree and loads it back. Save builds the tree in memory
 * from the settings, vehicle details, notes, annotations and buffers, with BufferElement producing
 * each buffer. Load parses the whole document and rebuilds the same parts, sending each Buffer
 * element to ReadBuffer. LoadFirstBuffer streams the file instead and parses only its first
 * Buffer. Every number is written in the invariant culture with a round-trip format, and on
 * reading every attribute that is missing or unparsable falls back to a fixed default rather than
 * failing. Only malformed XML or a wrong root element reject a file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.GarraRio.Model.Files
{
    /// <summary>
    /// Reads and writes <see cref="WaveformFile"/> as plain XML (root element "GarraRioData"):
    /// settings and vehicle details as name/value pairs, the notes as text, the text annotations
    /// with their place and size, and each buffer with
    /// its channels' settings and samples (space-separated, written to round-trip exactly) and its
    /// digital words (one per sample, bit n = pin Dn) when the device has digital inputs.
    /// </summary>
    public static class WaveformFileFormat
    {
        public const string RootName = "GarraRioData";
        public const int Version = 1;

        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public static void Save(string path, WaveformFile file)
        {
            // Floats and doubles are written with "R" and the capture time with "o", all in the
            // invariant culture, so Load parses back the same values on any locale. Null vehicle
            // details are saved as an empty group and null notes as empty text.
            var root = new XElement(RootName, new XAttribute("version", Version),
                new XElement("Settings", file.Settings.Select(p => Pair("Setting", p.Key, p.Value))),
                new XElement("VehicleDetails", (file.VehicleDetails ?? new VehicleDetailsData()).Values.Select(p => Pair("Field", p.Key, p.Value))),
                new XElement("Notes", file.Notes ?? string.Empty),
                new XElement("Annotations", file.Annotations.Select(a => new XElement("Annotation",
                    new XAttribute("x", a.X.ToString("R", Invariant)), new XAttribute("y", a.Y.ToString("R", Invariant)),
                    new XAttribute("width", a.Width.ToString("R", Invariant)), new XAttribute("height", a.Height.ToString("R", Invariant)),
                    a.Text))),
                new XElement("Buffers", file.Buffers.Select(BufferElement)));
            // Creating the folder first lets a save go into a directory that does not exist yet.
            var directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            using (var writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
            {
                new XDocument(root).Save(writer);
            }
        }

        /// <summary>Reads the file; throws <see cref="InvalidDataException"/> when it is not a GarraRio data file.</summary>
        public static WaveformFile Load(string path)
        {
            XDocument document;
            try
            {
                // Malformed XML is rethrown as InvalidDataException, so callers handle one
                // exception type for a bad file. I/O errors such as a missing file pass through
                // unchanged.
                document = XDocument.Load(path);
            }
            catch (XmlException e)
            {
                throw new InvalidDataException("Not a GarraRio data file: " + path, e);
            }

            var root = document.Root;
            // Only the root element's name is checked. The version attribute is never read.
            if (root == null || root.Name.LocalName != RootName)
                throw new InvalidDataException("Not a GarraRio data file: " + path);

            var file = new WaveformFile();
            foreach (var setting in Elements(root, "Settings", "Setting"))
                file.Settings[(string)setting.Attribute("name") ?? string.Empty] = (string)setting.Attribute("value") ?? string.Empty;
            var details = new VehicleDetailsData();
            foreach (var field in Elements(root, "VehicleDetails", "Field"))
                details[(string)field.Attribute("name") ?? string.Empty] = (string)field.Attribute("value");
            file.VehicleDetails = details;
            file.Notes = (string)root.Element("Notes") ?? string.Empty;
            foreach (var a in Elements(root, "Annotations", "Annotation"))
            {
                // Missing or unparsable coordinates fall back to 0.5, 0.5, and the size to 160 by
                // 40. The annotation text is the element's content.
                file.Annotations.Add(new TextAnnotationData(a.Value, Double(a.Attribute("x"), 0.5), Double(a.Attribute("y"), 0.5),
                    Double(a.Attribute("width"), 160), Double(a.Attribute("height"), 40)));
            }

            foreach (var buffer in Elements(root, "Buffers", "Buffer")) file.Buffers.Add(ReadBuffer(buffer));
            return file;
        }

        /// <summary>
        /// The first buffer of a data file, or null when it has none, read without the rest of the
        /// file (a picture of a large file takes a fraction of its load time).
        /// </summary>
        public static CaptureBuffer LoadFirstBuffer(string path)
        {
            try
            {
                using (var reader = XmlReader.Create(path))
                {
                    if (reader.MoveToContent() != XmlNodeType.Element || reader.LocalName != RootName)
                        throw new InvalidDataException("Not a GarraRio data file: " + path);
                    // The reader moves forward to the next element named Buffer in document order
                    // and materialises only that element. The settings, notes and annotations
                    // before it are skipped without building a tree, and later buffers are never
                    // read.
                    return reader.ReadToFollowing("Buffer") ? ReadBuffer((XElement)XNode.ReadFrom(reader)) : null;
                }
            }
            catch (XmlException e)
            {
                throw new InvalidDataException("Not a GarraRio data file: " + path, e);
            }
        }

        /// <summary>
        /// A missing group yields an empty sequence, so an absent section loads as empty instead of
        /// throwing.
        /// </summary>
        private static IEnumerable<XElement> Elements(XElement root, string group, string item) =>
            root.Element(group)?.Elements(item) ?? Enumerable.Empty<XElement>();

        private static XElement Pair(string name, string key, string value) =>
            new XElement(name, new XAttribute("name", key ?? string.Empty), new XAttribute("value", value ?? string.Empty));

        private static XElement BufferElement(CaptureBuffer buffer)
        {
            var element = new XElement("Buffer",
                new XAttribute("sampleInterval", buffer.SampleInterval.ToString("R", Invariant)),
                new XAttribute("triggerIndex", buffer.TriggerIndex.ToString(Invariant)),
                new XAttribute("triggerTime", buffer.TriggerTime.ToString("R", Invariant)),
                new XAttribute("captureTime", buffer.CaptureTime.ToString("o", Invariant)));
            // Writes one Channel element per index, up to the longer of the two arrays. A channel
            // with settings but no samples, or samples but no settings, therefore keeps its index.
            var count = Math.Max(buffer.Samples?.Length ?? 0, buffer.Channels?.Length ?? 0);
            for (int i = 0; i < count; i++)
            {
                var settings = buffer.Channels != null && i < buffer.Channels.Length ? buffer.Channels[i] : null;
                var samples = buffer.Samples != null && i < buffer.Samples.Length ? buffer.Samples[i] : null;
                var channel = new XElement("Channel", new XAttribute("index", i.ToString(Invariant)));
                if (settings != null)
                {
                    channel.Add(new XAttribute("enabled", settings.Enabled),
                        new XAttribute("range", settings.RangeVolts.ToString("R", Invariant)),
                        new XAttribute("probeScale", settings.ProbeScale.ToString("R", Invariant)),
                        new XAttribute("rangeMin", settings.RangeMin.ToString("R", Invariant)),
                        new XAttribute("rangeMax", settings.RangeMax.ToString("R", Invariant)),
                        new XAttribute("unit", settings.Unit ?? string.Empty),
                        new XAttribute("acCoupled", settings.AcCoupled),
                        new XAttribute("offset", settings.OffsetVolts.ToString("R", Invariant)),
                        new XAttribute("invert", settings.Invert),
                        new XAttribute("colour", settings.Colour.ToString(Invariant)));
                }

                if (samples != null)
                {
                    // The samples attribute marks that sample data is present, even when the array
                    // is empty. ReadBuffer relies on it to tell an empty array from no array.
                    channel.Add(new XAttribute("samples", samples.Length.ToString(Invariant)));
                    channel.Value = string.Join(" ", samples.Select(s => s.ToString("R", Invariant)));
                }

                element.Add(channel);
            }

            // With no digital words, the Digital element is left out, and ReadBuffer then leaves
            // Digital null.
            if (buffer.Digital != null)
            {
                element.Add(new XElement("Digital", new XAttribute("samples", buffer.Digital.Length.ToString(Invariant)),
                    string.Join(" ", buffer.Digital.Select(w => w.ToString(Invariant)))));
            }

            return element;
        }

        private static CaptureBuffer ReadBuffer(XElement element)
        {
            var channels = element.Elements("Channel").ToList();
            // The arrays are sized by the highest index plus one, not by the number of elements.
            // With indices 0 and 3, four slots exist, and slots 1 and 2 get default settings
            // further down.
            var count = channels.Count == 0 ? 0 : channels.Max(c => Int(c.Attribute("index"), 0)) + 1;
            var settings = new ChannelCaptureSettings[count];
            var samples = new float[count][];
            foreach (var channel in channels)
            {
                var index = Int(channel.Attribute("index"), 0);
                // A negative index cannot address the arrays, so that channel is skipped.
                if (index < 0) continue;
                // The presence of "enabled" shows that settings were saved, because BufferElement
                // writes it only together with the other settings.
                if (channel.Attribute("enabled") != null)
                {
                    // Defaults are range 5, probe scale 1, unit "V", offset 0, not AC-coupled and
                    // not inverted, and a fixed default colour when the colour does not parse.
                    // Missing axis ends are derived from range and probe scale: range 5 and scale
                    // 10 give -50 to 50.
                    settings[index] = new ChannelCaptureSettings
                    {
                        Enabled = (bool)channel.Attribute("enabled"),
                        RangeVolts = Double(channel.Attribute("range"), 5),
                        ProbeScale = Double(channel.Attribute("probeScale"), 1),
                        // Files without the axis ends had it over ± range × probe scale.
                        RangeMin = Double(channel.Attribute("rangeMin"), -Double(channel.Attribute("range"), 5) * Double(channel.Attribute("probeScale"), 1)),
                        RangeMax = Double(channel.Attribute("rangeMax"), Double(channel.Attribute("range"), 5) * Double(channel.Attribute("probeScale"), 1)),
                        Unit = (string)channel.Attribute("unit") ?? "V",
                        AcCoupled = (bool?)channel.Attribute("acCoupled") ?? false,
                        OffsetVolts = Double(channel.Attribute("offset"), 0),
                        Invert = (bool?)channel.Attribute("invert") ?? false,
                        Colour = uint.TryParse((string)channel.Attribute("colour"), NumberStyles.Integer, Invariant, out var colour) ? colour : 0x1E64FF,
                    };
                }

                if (channel.Attribute("samples") != null)
                {
                    var text = channel.Value;
                    // The text is split on any whitespace, so line breaks inside the samples still
                    // load. An unparsable number throws FormatException, not InvalidDataException.
                    samples[index] = text.Length == 0
                        ? new float[0]
                        : text.Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(s => float.Parse(s, NumberStyles.Float, Invariant)).ToArray();
                }
            }

            for (int i = 0; i < count; i++)
            {
                // Slots without saved settings get defaults, enabled only when samples were read
                // for that index, so no settings entry is ever null.
                if (settings[i] == null) settings[i] = new ChannelCaptureSettings { Enabled = samples[i] != null };
            }

            // A missing or unparsable capture time leaves captureTime at default(DateTime).
            // RoundtripKind keeps the DateTimeKind that the "o" format recorded.
            DateTime.TryParse((string)element.Attribute("captureTime"), Invariant, DateTimeStyles.RoundtripKind, out var captureTime);
            var digital = element.Element("Digital");
            // The sample interval defaults to 1e-6, and the trigger index and trigger time to 0.
            return new CaptureBuffer(samples, settings, Double(element.Attribute("sampleInterval"), 1e-6),
                Int(element.Attribute("triggerIndex"), 0), Double(element.Attribute("triggerTime"), 0), captureTime)
            {
                // Without a Digital element, Digital stays null. Each word is parsed as a ushort,
                // so a value outside 0 to 65535 throws.
                Digital = digital?.Value.Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => ushort.Parse(s, NumberStyles.Integer, Invariant)).ToArray(),
            };
        }

        /// <summary>
        /// A missing attribute casts to a null string, which TryParse rejects, so the fallback is
        /// returned. The same holds for Double below.
        /// </summary>
        private static int Int(XAttribute attribute, int fallback) =>
            int.TryParse((string)attribute, NumberStyles.Integer, Invariant, out var value) ? value : fallback;

        private static double Double(XAttribute attribute, double fallback) =>
            double.TryParse((string)attribute, NumberStyles.Float, Invariant, out var value) ? value : fallback;
    }
}
