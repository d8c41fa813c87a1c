/*
 * Execute picks a sound file, either the custom path or a generated built-in tone. It checks that
 * the file exists, creates a sound through the model's ISoundFactory, starts it, and disposes it
 * when playback completes. It returns true only when playback started; every failure returns
 * false. Built-in tones are written as WAV files to the temporary folder on first use and reused
 * afterwards. BuiltInSoundFile and Tone are static, so they can be called without an instance.
 */
using System;
using System.IO;
using Velbebex.Common.Interfaces;

namespace Velbebex.GarraRio.Model.Actions
{
    /// <summary>
    /// Plays a built-in sound (a short generated tone) or a custom WAV file through the sound
    /// factory. Where no sound can be played it fails quietly.
    /// </summary>
    public class PlaySoundCallback : ActionCallback
    {
        /// <summary>The built-in sounds: name and tone frequency in hertz.</summary>
        public static readonly (string Name, double Frequency)[] BuiltInSounds = { ("Beep", 1000), ("Chime", 660), ("Alarm", 1800) };

        /// <summary>
        /// Starts as the first built-in name, so a new callback plays that tone.
        /// </summary>
        private string _builtInSound = BuiltInSounds[0].Name;
        private string _customFile;
        private bool _useCustomFile;

        public PlaySoundCallback() : base(ActionCallbackType.Sound)
        {
        }

        public string BuiltInSound { get => _builtInSound; set => SetProperty(ref _builtInSound, value); }

        public string CustomFile { get => _customFile; set => SetProperty(ref _customFile, value); }

        public bool UseCustomFile { get => _useCustomFile; set => SetProperty(ref _useCustomFile, value); }

        public override bool Execute(ActionContext context, ActionsModel model)
        {
            ISoundFactory factory = model?.SoundFactory;
            if (factory == null)
            {
                return false;
            }
            // With UseCustomFile off, CustomFile is ignored even if it is set.
            string path = UseCustomFile ? CustomFile : BuiltInSoundFile(BuiltInSound);
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return false;
            }
            try
            {
                ISound sound = factory.CreateFromFile(path);
                if (sound == null)
                {
                    return false;
                }
                // Execute keeps no reference, so the completion handler is the only thing that
                // disposes the sound.
                sound.PlaybackCompleted += () => sound.Dispose();
                sound.Play();
                return true;
            }
            catch (Exception)
            {
                // No player or no sound device: the action goes on without sound.
                return false;
            }
        }

        /// <summary>The WAV file of a built-in sound, written to the temporary folder the first time.</summary>
        public static string BuiltInSoundFile(string name)
        {
            // An unknown name keeps the first tone's frequency. When names repeat, the last match
            // wins.
            double frequency = BuiltInSounds[0].Frequency;
            foreach ((string Name, double Frequency) sound in BuiltInSounds)
            {
                if (sound.Name == name)
                {
                    frequency = sound.Frequency;
                }
            }
            // The file name comes from the name as given. So "Foo" gets GarraRio_Foo.wav with the
            // first tone, and null uses the first built-in name. An existing file is reused
            // without checking its content.
            string path = Path.Combine(Path.GetTempPath(), "GarraRio_" + (name ?? BuiltInSounds[0].Name) + ".wav");
            if (!File.Exists(path))
            {
                File.WriteAllBytes(path, Tone(frequency, 0.25, 22050));
            }
            return path;
        }

        /// <summary>A 16-bit mono PCM WAV of a sine tone with short fades.</summary>
        public static byte[] Tone(double frequency, double seconds, int sampleRate)
        {
            // 0.25 s at 22050 Hz is 5512.5, truncated to 5512 samples.
            int count = (int)(seconds * sampleRate);
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(new[] { (byte)'R', (byte)'I', (byte)'F', (byte)'F' });
                // The RIFF size counts everything after this field: 36 header bytes plus 2 bytes
                // per sample. For 5512 samples that is 11060.
                writer.Write(36 + count * 2);
                writer.Write(new[] { (byte)'W', (byte)'A', (byte)'V', (byte)'E', (byte)'f', (byte)'m', (byte)'t', (byte)' ' });
                // A 16-byte fmt chunk, then PCM format 1 and one channel. BinaryWriter writes
                // little-endian, as WAV requires.
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(sampleRate);
                // Byte rate is the sample rate times 2, since each mono sample takes 2 bytes. The
                // block align below is also 2.
                writer.Write(sampleRate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(new[] { (byte)'d', (byte)'a', (byte)'t', (byte)'a' });
                writer.Write(count * 2);
                // One hundredth of the rate gives a 10 ms fade: 220 samples at 22050 Hz.
                int fade = sampleRate / 100;
                for (int i = 0; i < count; i++)
                {
                    // Rises linearly from 0 at the first sample to 1 after the fade, and falls the
                    // same way to the last sample. For example, at i=110 it is 0.5. Math.Max keeps
                    // a zero fade from dividing by zero.
                    double envelope = Math.Min(1.0, Math.Min(i, count - 1 - i) / (double)Math.Max(1, fade));
                    // A peak of 12000 stays inside the short range of -32768..32767.
                    writer.Write((short)(Math.Sin(2 * Math.PI * frequency * i / sampleRate) * 12000 * envelope));
                }
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
