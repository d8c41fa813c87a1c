using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;

namespace Velbebex.GarraRio.Model.Masks
{
    /// <summary>
    /// The masks: the applied masks tested against every captured buffer, and the state of the
    /// mask editor (source channel, X and Y tolerances with their units, the generated mask).
    /// </summary>
    public class MasksModel : ViewModelBase
    {
        public const int MaxNameLength = 30;

        private readonly Func<CaptureBuffer> _latestBuffer;
        private string _editorSource = "A";
        private double _xTolerance = 1e-4;
        private MaskToleranceUnits _xUnits = MaskToleranceUnits.Absolute;
        private double _yTolerance = 0.1;
        private MaskToleranceUnits _yUnits = MaskToleranceUnits.Absolute;
        private Mask _draft;
        private Mask _editing;
        private bool _isEditorOpen;
        private IReadOnlyList<string> _availableChannels = new[] { "A", "B", "C", "D" };
        private readonly ConditionalWeakTable<object, HashSet<Mask>> _hiddenInView = new ConditionalWeakTable<object, HashSet<Mask>>();

        public MasksModel() : this(null)
        {
        }

        /// <param name="latestBuffer">Gives the buffer a new mask is made from (the latest capture).</param>
        public MasksModel(Func<CaptureBuffer> latestBuffer)
        {
            _latestBuffer = latestBuffer ?? (() => null);
        }

        /// <summary>Raised when an enabled mask fails on a tested buffer (the mask event).</summary>
        public event EventHandler<MaskFailedEventArgs> MaskFailed;

        /// <summary>Raised when the editor asks to be opened or closed.</summary>
        public event EventHandler EditorOpenChanged;

        public ObservableCollection<Mask> Masks { get; } = new ObservableCollection<Mask>();

        public IReadOnlyList<string> AvailableChannels
        {
            get => _availableChannels;
            set => SetProperty(ref _availableChannels, value ?? new string[0]);
        }

        public string EditorSource { get => _editorSource; set => SetProperty(ref _editorSource, value); }

        public double XTolerance { get => _xTolerance; set => SetProperty(ref _xTolerance, Math.Max(0, value)); }

        public MaskToleranceUnits XUnits { get => _xUnits; set => SetProperty(ref _xUnits, value); }

        public double YTolerance { get => _yTolerance; set => SetProperty(ref _yTolerance, Math.Max(0, value)); }

        public MaskToleranceUnits YUnits { get => _yUnits; set => SetProperty(ref _yUnits, value); }

        /// <summary>The mask generated in the editor, not yet applied.</summary>
        public Mask Draft { get => _draft; private set => SetProperty(ref _draft, value); }

        /// <summary>The applied mask the editor was opened for, or null for a new mask.</summary>
        public Mask Editing { get => _editing; private set => SetProperty(ref _editing, value); }

        public bool IsEditing => Editing != null;

        public bool IsEditorOpen { get => _isEditorOpen; private set => SetProperty(ref _isEditorOpen, value); }

        /// <summary>The buffer masks are generated from and drawn with.</summary>
        public CaptureBuffer LatestBuffer => _latestBuffer();

        /// <summary>Opens the editor for a new mask (mask null) or for an applied one.</summary>
        public void OpenEditor(Mask mask = null)
        {
            Editing = mask;
            Draft = mask == null ? null : new Mask(mask.Name, mask.ChannelName, mask.Points);
            if (mask != null)
            {
                EditorSource = mask.ChannelName;
            }
            IsEditorOpen = true;
            RaisePropertyChanged(nameof(IsEditing));
            EditorOpenChanged?.Invoke(this, EventArgs.Empty);
        }

        public void CloseEditor()
        {
            IsEditorOpen = false;
            Draft = null;
            Editing = null;
            RaisePropertyChanged(nameof(IsEditing));
            EditorOpenChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Whether a mask can be generated now (a buffer holds the source channel).</summary>
        public bool CanGenerate => SourceSamples(LatestBuffer) != null;

        /// <summary>Makes the draft mask from the source channel of the latest buffer.</summary>
        public bool Generate()
        {
            CaptureBuffer buffer = LatestBuffer;
            float[] samples = SourceSamples(buffer);
            if (samples == null)
            {
                return false;
            }
            double x = XUnits == MaskToleranceUnits.Percentage ? buffer.Duration * XTolerance / 100.0 : XTolerance;
            double peakToPeak = samples.Length == 0 ? 0 : samples.Max() - samples.Min();
            double y = YUnits == MaskToleranceUnits.Percentage ? peakToPeak * YTolerance / 100.0 : YTolerance;
            string name = Editing?.Name ?? NextName();
            Draft = MaskBuilder.FromWaveform(name, EditorSource, samples, buffer.SampleInterval, buffer.TriggerIndex, x, y);
            return true;
        }

        /// <summary>Puts the draft on its channel (replacing the edited mask) and closes the editor.</summary>
        public void ApplyAndClose()
        {
            if (Draft != null)
            {
                if (Editing != null)
                {
                    Editing.ChannelName = Draft.ChannelName;
                    Editing.Points = Draft.Points;
                    Editing.ResetCounts();
                }
                else
                {
                    Masks.Add(Draft);
                }
            }
            CloseEditor();
        }

        public void Import(string path)
        {
            Mask mask = MaskFile.Load(path);
            if (!IsValidName(mask.Name, null))
            {
                mask.Name = NextName();
            }
            Masks.Add(mask);
        }

        /// <summary>Writes the draft (or the edited mask) to a file; false when there is nothing to write.</summary>
        public bool Export(string path)
        {
            Mask mask = Draft ?? Editing;
            if (mask == null)
            {
                return false;
            }
            MaskFile.Save(mask, path);
            return true;
        }

        public void Remove(Mask mask)
        {
            Masks.Remove(mask);
        }

        /// <summary>Whether a mask is drawn in a view (a graph); every mask shows until hidden there.</summary>
        public bool IsShownIn(object view, Mask mask)
        {
            lock (_hiddenInView)
            {
                return view == null || !_hiddenInView.TryGetValue(view, out HashSet<Mask> hidden) || !hidden.Contains(mask);
            }
        }

        /// <summary>Shows or hides a mask in one view (the Viewports panel's mask toggles).</summary>
        public void SetShownIn(object view, Mask mask, bool shown)
        {
            if (view == null || mask == null)
            {
                return;
            }
            lock (_hiddenInView)
            {
                HashSet<Mask> hidden = _hiddenInView.GetValue(view, v => new HashSet<Mask>());
                if (shown)
                {
                    hidden.Remove(mask);
                }
                else
                {
                    hidden.Add(mask);
                }
            }
        }

        /// <summary>A name is valid when it is not blank, not too long and not used by another mask.</summary>
        public bool IsValidName(string name, Mask forMask)
        {
            return !string.IsNullOrWhiteSpace(name) && name.Trim().Length <= MaxNameLength
                && !Masks.Any(m => m != forMask && string.Equals(m.Name, name.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Tests a buffer against every enabled mask, raising <see cref="MaskFailed"/> for each failure.</summary>
        public void TestBuffer(CaptureBuffer buffer)
        {
            if (buffer == null)
            {
                return;
            }
            foreach (Mask mask in Masks.ToList())
            {
                if (!mask.IsEnabled)
                {
                    continue;
                }
                float[] samples = ChannelSamples(buffer, mask.ChannelName);
                if (samples == null)
                {
                    continue;
                }
                if (!mask.Test(samples, buffer.SampleInterval, buffer.TriggerIndex))
                {
                    buffer.Tags.Add(CaptureBuffer.MaskFailureTag);
                    MaskFailed?.Invoke(this, new MaskFailedEventArgs(mask, buffer));
                }
            }
        }

        /// <summary>The samples of a channel ("A" is channel 0), or null.</summary>
        public static float[] ChannelSamples(CaptureBuffer buffer, string channel)
        {
            if (buffer == null || string.IsNullOrEmpty(channel))
            {
                return null;
            }
            int index = channel[0] - 'A';
            return index >= 0 && index < buffer.Samples.Length ? buffer.Samples[index] : null;
        }

        private float[] SourceSamples(CaptureBuffer buffer) => ChannelSamples(buffer, EditorSource);

        private string NextName()
        {
            int n = Masks.Count + 1;
            while (Masks.Any(m => m.Name == "Mask " + n))
            {
                n++;
            }
            return "Mask " + n;
        }
    }
}
