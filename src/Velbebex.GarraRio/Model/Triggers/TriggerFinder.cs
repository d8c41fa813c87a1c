/*
 * Finds sample indices where a trigger condition holds in a block of captured samples. FindAll
 * sends the request through FindCandidates to one detector chosen by EffectiveType, and each
 * detector lazily yields candidate indices. FindAll then orders those candidates and applies the
 * holdoff, and FindFirst takes the first result. The analog detectors build on threshold crossings
 * from Edges or WindowChanges; the timed variants turn index differences into seconds with
 * block.SampleInterval and test them with Qualifies. BufferStart turns an accepted index into the
 * start of a capture buffer. Settings are read from the stored object on every call, not copied at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Interfaces.Triggers;

namespace Velbebex.GarraRio.Model.Triggers
{
    /// <summary>
    /// Finds trigger points in a block of samples according to the trigger settings: edge
    /// crossings of threshold 1 re-armed by the hysteresis band, window changes with both
    /// thresholds, time-qualified pulses, intervals and dropouts, runt pulses, logic and digital
    /// conditions, then drops the points that fall inside the holdoff after an accepted one.
    /// </summary>
    public sealed class TriggerFinder
    {
        private readonly TriggerSettings _settings;

        public TriggerFinder(TriggerSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        /// <summary>The first trigger point at or after start (and not before notBefore), or -1.</summary>
        public int FindFirst(TriggerSampleBlock block, int start = 0, int notBefore = 0)
        {
            // FindAll builds its whole list first, so the entire block is still scanned even
            // though only the first index is returned.
            foreach (int index in FindAll(block, start, notBefore))
            {
                return index;
            }
            return -1;
        }

        /// <summary>
        /// Every trigger point in the block from start on, holdoff applied. notBefore lets a
        /// caller carry a holdoff over from a previous block.
        /// </summary>
        public IReadOnlyList<int> FindAll(TriggerSampleBlock block, int start = 0, int notBefore = 0)
        {
            if (block == null)
            {
                throw new ArgumentNullException(nameof(block));
            }
            List<int> result = new List<int>();
            // A disabled trigger or an empty block gives an empty list, never null.
            if (_settings.EffectiveType == TriggerType.None || block.Length == 0)
            {
                return result;
            }
            // The holdoff time is turned into a sample count, which becomes the minimum spacing
            // between accepted points.
            int holdoff = _settings.HoldoffEnabled ? block.ToSamples(_settings.Holdoff) : 0;
            // next is the earliest index that may be accepted; notBefore can only push it later
            // than start.
            int next = Math.Max(start, notBefore);
            // Candidates before start are dropped and the rest are taken in ascending order, which
            // the holdoff loop below depends on.
            foreach (int index in FindCandidates(block, Math.Max(0, start)).Where(i => i >= start).OrderBy(i => i))
            {
                if (index < next)
                {
                    continue;
                }
                result.Add(index);
                // Even with no holdoff, next moves one past the accepted index, so duplicate
                // candidates are kept once. With a holdoff of 100 samples and candidates 10, 50
                // and 120, the points 10 and 120 are accepted, because next becomes 110 after 10.
                next = index + Math.Max(1, holdoff);
            }
            return result;
        }

        /// <summary>
        /// Where a buffer of bufferLength samples starts for a trigger at triggerIndex: the
        /// pre-trigger share lies before it, and the delay moves the buffer later.
        /// </summary>
        public int BufferStart(int triggerIndex, int bufferLength, double sampleInterval)
        {
            // Example: with bufferLength 1000 and PreTrigger 25, pre is 250; a delay of 1e-3 s at
            // a 1e-6 s interval adds 1000 samples, so a trigger at 5000 gives 5750. The result can
            // be negative when the trigger lies close to the block start.
            int pre = (int)Math.Round(bufferLength * _settings.PreTrigger / 100.0);
            int delay = _settings.DelayEnabled && sampleInterval > 0 ? (int)Math.Round(_settings.Delay / sampleInterval) : 0;
            return triggerIndex - pre + delay;
        }

        private IEnumerable<int> FindCandidates(TriggerSampleBlock block, int start)
        {
            TriggerType type = _settings.EffectiveType;
            if (type == TriggerType.Digital)
            {
                return FindDigital(block, start);
            }
            if (type == TriggerType.Logic)
            {
                return FindLogic(block, start);
            }
            // If the block has no samples for the source, the result is no candidates rather than
            // an error.
            double[] samples = block.GetAnalog(_settings.Source);
            if (samples == null)
            {
                return Enumerable.Empty<int>();
            }
            ReactiveTriggerThresholdDirection direction = _settings.Direction;
            // Only SimpleEdge clamps a negative hysteresis to zero; every other type uses the
            // setting unchanged.
            double hysteresis = type == TriggerType.SimpleEdge ? Math.Max(_settings.Hysteresis, 0) : _settings.Hysteresis;
            switch (type)
            {
                case TriggerType.SimpleEdge:
                case TriggerType.AdvancedEdge:
                    // Rising and Above keep rising crossings, Falling and Below keep falling ones,
                    // and any other direction keeps both.
                    return Edges(samples, start, _settings.Threshold1, hysteresis)
                        .Where(e => EdgeMatches(e.Rising, direction)).Select(e => e.Index);
                case TriggerType.PulseWidth:
                    // The crossings are passed unfiltered so that a pulse can pair its leading
                    // edge with the opposite trailing edge. A Falling direction measures low
                    // pulses; any other direction measures high pulses.
                    return Pulses(Edges(samples, start, _settings.Threshold1, hysteresis).ToList(),
                        direction != ReactiveTriggerThresholdDirection.Falling, block);
                case TriggerType.Interval:
                    // Only edges of the matching kind are kept, so each interval runs from one
                    // matching edge to the next.
                    return Intervals(Edges(samples, start, _settings.Threshold1, hysteresis)
                        .Where(e => EdgeMatches(e.Rising, direction)).Select(e => e.Index).ToList(), block);
                case TriggerType.LevelDropout:
                    // All crossings are passed so that any change, matching or not, cancels the
                    // wait running from a matching one.
                    return Dropouts(Edges(samples, start, _settings.Threshold1, hysteresis).ToList(),
                        e => EdgeMatches(e.Rising, direction), samples.Length, block);
                case TriggerType.Window:
                    return WindowChanges(samples, start, hysteresis)
                        .Where(e => WindowMatches(e.Rising, direction)).Select(e => e.Index);
                case TriggerType.WindowPulseWidth:
                    // Window pulses begin on entry unless the direction is Outside, in which case
                    // they begin on exit.
                    return Pulses(WindowChanges(samples, start, hysteresis).ToList(),
                        direction != ReactiveTriggerThresholdDirection.Outside, block);
                case TriggerType.WindowDropout:
                    return Dropouts(WindowChanges(samples, start, hysteresis).ToList(),
                        e => WindowMatches(e.Rising, direction), samples.Length, block);
                case TriggerType.RuntPulse:
                    return Runts(samples, start, hysteresis, direction);
                default:
                    return Enumerable.Empty<int>();
            }
        }

        private static bool EdgeMatches(bool rising, ReactiveTriggerThresholdDirection direction)
        {
            switch (direction)
            {
                case ReactiveTriggerThresholdDirection.Rising:
                case ReactiveTriggerThresholdDirection.Above:
                    return rising;
                case ReactiveTriggerThresholdDirection.Falling:
                case ReactiveTriggerThresholdDirection.Below:
                    return !rising;
                default:
                    return true;
            }
        }

        // For window changes "Rising" means entering the window.
        private static bool WindowMatches(bool enter, ReactiveTriggerThresholdDirection direction)
        {
            switch (direction)
            {
                case ReactiveTriggerThresholdDirection.Enter:
                case ReactiveTriggerThresholdDirection.Inside:
                    return enter;
                case ReactiveTriggerThresholdDirection.Exit:
                case ReactiveTriggerThresholdDirection.Outside:
                    return !enter;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Crossings of a threshold. A rising crossing is armed once the signal has been below
        /// threshold - hysteresis, a falling one once it has been above threshold + hysteresis.
        /// </summary>
        internal static IEnumerable<TriggerEdge> Edges(double[] samples, int start, double threshold, double hysteresis)
        {
            // Both arms start false, so a crossing is reported only after the signal has been seen
            // beyond the band on the other side. A block that begins above the threshold gives no
            // rising edge until the signal has dropped below threshold - hysteresis. Each sample
            // yields at most one edge.
            bool armedRising = false;
            bool armedFalling = false;
            for (int i = start; i < samples.Length; i++)
            {
                double v = samples[i];
                // Example: with threshold 1 and hysteresis 0.1, samples 0.8, 1.05, 0.95, 1.2 give
                // one rising edge at index 1. The value 0.95 does not re-arm it, and 1.2 only arms
                // a falling edge.
                if (armedRising && v >= threshold)
                {
                    armedRising = false;
                    yield return new TriggerEdge(i, true);
                }
                else if (armedFalling && v <= threshold)
                {
                    armedFalling = false;
                    yield return new TriggerEdge(i, false);
                }
                // Arming happens after the crossing test, so the sample that arms a direction
                // cannot also fire it.
                if (v < threshold - hysteresis)
                {
                    armedRising = true;
                }
                if (v > threshold + hysteresis)
                {
                    armedFalling = true;
                }
            }
        }

        /// <summary>Window entries (Rising = true) and exits, the exit needing the hysteresis beyond a threshold.</summary>
        private IEnumerable<TriggerEdge> WindowChanges(double[] samples, int start, double hysteresis)
        {
            // The two thresholds may be given in either order.
            double lower = Math.Min(_settings.Threshold1, _settings.Threshold2);
            double upper = Math.Max(_settings.Threshold1, _settings.Threshold2);
            if (start >= samples.Length)
            {
                yield break;
            }
            // The first sample only sets the starting state, so a block that begins inside the
            // window reports no entry at start.
            bool inside = samples[start] >= lower && samples[start] <= upper;
            for (int i = start + 1; i < samples.Length; i++)
            {
                double v = samples[i];
                if (!inside && v >= lower && v <= upper)
                {
                    inside = true;
                    yield return new TriggerEdge(i, true);
                }
                else if (inside && (v < lower - hysteresis || v > upper + hysteresis))
                {
                    inside = false;
                    yield return new TriggerEdge(i, false);
                }
            }
        }

        /// <summary>Pulses from a leading change to the next opposite change; fires at the trailing one when its width qualifies.</summary>
        private IEnumerable<int> Pulses(List<TriggerEdge> edges, bool leadingIsRising, TriggerSampleBlock block)
        {
            for (int i = 0; i + 1 < edges.Count; i++)
            {
                // A pulse needs a leading change followed directly by the opposite change; of two
                // leading changes in a row, the first is skipped.
                if (edges[i].Rising != leadingIsRising || edges[i + 1].Rising == leadingIsRising)
                {
                    continue;
                }
                // Example: 50 samples at an interval of 2e-6 s give a width of 1e-4 s.
                double width = (edges[i + 1].Index - edges[i].Index) * block.SampleInterval;
                if (Qualifies(width))
                {
                    yield return edges[i + 1].Index;
                }
            }
        }

        private IEnumerable<int> Intervals(List<int> edges, TriggerSampleBlock block)
        {
            for (int i = 0; i + 1 < edges.Count; i++)
            {
                // Each interval runs from one matching edge to the next and fires at the later
                // edge.
                if (Qualifies((edges[i + 1] - edges[i]) * block.SampleInterval))
                {
                    yield return edges[i + 1];
                }
            }
        }

        /// <summary>Fires time 1 after a matching change when no further change comes within that time.</summary>
        private IEnumerable<int> Dropouts(List<TriggerEdge> edges, Func<TriggerEdge, bool> matches, int length, TriggerSampleBlock block)
        {
            // The wait is at least one sample, so a zero time 1 still fires one sample after the
            // change.
            int wait = Math.Max(1, block.ToSamples(_settings.PulseTime1));
            for (int i = 0; i < edges.Count; i++)
            {
                if (!matches(edges[i]))
                {
                    continue;
                }
                // The last change has no successor, so int.MaxValue lets it fire whenever the wait
                // ends inside the block.
                int nextChange = i + 1 < edges.Count ? edges[i + 1].Index : int.MaxValue;
                int fire = edges[i].Index + wait;
                // Example: for a matching change at 100 with a wait of 50, a next change at 160
                // gives a trigger at 150, while a next change at 140 gives none.
                if (fire < nextChange && fire < length)
                {
                    yield return fire;
                }
            }
        }

        /// <summary>Pulses that cross one threshold and return without reaching the other.</summary>
        private IEnumerable<int> Runts(double[] samples, int start, double hysteresis, ReactiveTriggerThresholdDirection direction)
        {
            double lower = Math.Min(_settings.Threshold1, _settings.Threshold2);
            double upper = Math.Max(_settings.Threshold1, _settings.Threshold2);
            // NegativeRunt looks only for negative runts, PositiveRunt only for positive ones, and
            // any other direction for both.
            bool positive = direction != ReactiveTriggerThresholdDirection.NegativeRunt;
            bool negative = direction != ReactiveTriggerThresholdDirection.PositiveRunt;
            // 0: idle, 1: above lower (positive pulse under way), -1: below upper (negative pulse under way).
            int state = 0;
            bool reachedOther = false;
            // Each step compares a sample with the one before it, hence the start at index 1 or
            // later. The state begins idle, so a pulse already under way at start is not reported.
            for (int i = Math.Max(start, 1); i < samples.Length; i++)
            {
                double previous = samples[i - 1];
                double v = samples[i];
                if (state == 0)
                {
                    // A pulse starts only when a single step goes from beyond one threshold plus
                    // the hysteresis to inside that threshold. reachedOther records whether the
                    // same sample already touches the other threshold.
                    if (previous < lower - hysteresis && v >= lower)
                    {
                        state = 1;
                        reachedOther = v >= upper;
                    }
                    else if (previous > upper + hysteresis && v <= upper)
                    {
                        state = -1;
                        reachedOther = v <= lower;
                    }
                }
                else if (state == 1)
                {
                    // reachedOther stays set once the far threshold is reached. The pulse ends
                    // when the signal drops below lower, with no hysteresis. Example: with lower
                    // 1, upper 3 and hysteresis 0.1, samples 0, 2, 2.5, 0.5 fire at index 3.
                    reachedOther |= v >= upper;
                    if (v < lower)
                    {
                        if (!reachedOther && positive)
                        {
                            yield return i;
                        }
                        state = 0;
                    }
                }
                else
                {
                    reachedOther |= v <= lower;
                    if (v > upper)
                    {
                        if (!reachedOther && negative)
                        {
                            yield return i;
                        }
                        state = 0;
                    }
                }
            }
        }

        /// <summary>Compares a measured time with time 1 and time 2 under the chosen condition.</summary>
        public bool Qualifies(double time)
        {
            // GreaterThan and LessThan use time 1 only, and both are strict. The range conditions
            // use both times in either order, and InRange includes the ends. Example: with times
            // 5e-6 and 2e-6, a width of 3e-6 is in range. An unknown condition never qualifies.
            double t1 = _settings.PulseTime1;
            double t2 = _settings.PulseTime2;
            double low = Math.Min(t1, t2);
            double high = Math.Max(t1, t2);
            switch (_settings.Condition)
            {
                case TriggerCondition.GreaterThan:
                    return time > t1;
                case TriggerCondition.LessThan:
                    return time < t1;
                case TriggerCondition.InRange:
                    return time >= low && time <= high;
                case TriggerCondition.OutOfRange:
                    return time < low || time > high;
                default:
                    return false;
            }
        }

        private IEnumerable<int> FindLogic(TriggerSampleBlock block, int start)
        {
            // Only included sources take part; if none are included, nothing is triggered.
            List<LogicTriggerSource> sources = _settings.LogicSources.Where(s => s.Included).ToList();
            if (sources.Count == 0)
            {
                yield break;
            }
            // Sample arrays are fetched once per source. A missing array, or one shorter than the
            // block, makes that source false at the indices it lacks.
            double[][] samples = sources.Select(s => block.GetAnalog(s.Name)).ToArray();
            bool[] states = new bool[sources.Count];
            bool previous = false;
            for (int i = start; i < block.Length; i++)
            {
                for (int s = 0; s < sources.Count; s++)
                {
                    double[] data = samples[s];
                    // Each source's previous state is passed back in so its hysteresis can hold
                    // it; the first sample of the scan uses no hysteresis.
                    states[s] = data != null && i < data.Length && SourceState(sources[s], data[i], states[s], i == start);
                }
                bool value = Combine(_settings.LogicOperation, states);
                bool fire;
                // For combined values F, T, T, F, T from start, GoesTrue fires at 1 and 4 and
                // GoesFalse at 3. The default also fires at 1 and 4, and would fire at start too
                // if the first value were true.
                switch (_settings.LogicDirection)
                {
                    case LogicTriggerDirection.GoesTrue:
                        fire = i > start && value && !previous;
                        break;
                    case LogicTriggerDirection.GoesFalse:
                        fire = i > start && !value && previous;
                        break;
                    default:
                        fire = value && (i == start || !previous);
                        break;
                }
                if (fire)
                {
                    yield return i;
                }
                previous = value;
            }
        }

        /// <summary>A logic source's condition, held by its hysteresis until the signal clearly leaves it.</summary>
        private static bool SourceState(LogicTriggerSource source, double v, bool previous, bool first)
        {
            // Once true, a level source stays true until v falls below Threshold1 - h. With
            // Threshold1 2 and hysteresis 0.5, it turns true at 2 and holds down to 1.5. A window
            // source likewise holds until v leaves the window widened by h on both sides.
            double h = first ? 0 : source.Hysteresis;
            if (source.IsWindow)
            {
                double lower = Math.Min(source.Threshold1, source.Threshold2);
                double upper = Math.Max(source.Threshold1, source.Threshold2);
                bool inside = v >= lower && v <= upper;
                return previous ? v >= lower - h && v <= upper + h : inside;
            }
            return previous ? v >= source.Threshold1 - h : v >= source.Threshold1;
        }

        /// <summary>Applies a logic gate to the source states.</summary>
        public static bool Combine(LogicOperation operation, IReadOnlyList<bool> states)
        {
            // With no states, And and Xnor give true and Or and Xor give false. Xor is true for an
            // odd number of true states.
            int trueCount = states.Count(s => s);
            switch (operation)
            {
                case LogicOperation.And:
                    return trueCount == states.Count;
                case LogicOperation.Nand:
                    return trueCount != states.Count;
                case LogicOperation.Or:
                    return trueCount > 0;
                case LogicOperation.Nor:
                    return trueCount == 0;
                case LogicOperation.Xor:
                    return trueCount % 2 == 1;
                case LogicOperation.Xnor:
                    return trueCount % 2 == 0;
                default:
                    return false;
            }
        }

        private IEnumerable<int> FindDigital(TriggerSampleBlock block, int start)
        {
            int[] words = block.Digital;
            if (words == null)
            {
                yield break;
            }
            // Character n of the pattern applies to pin n: '1' must be high, '0' must be low and
            // any other character is ignored. Only the first 31 characters are used, so "1x0"
            // requires bit 0 set and bit 2 clear.
            string pattern = _settings.DigitalPattern;
            int mustBeHigh = 0;
            int mustBeLow = 0;
            for (int pin = 0; pin < pattern.Length && pin < 31; pin++)
            {
                if (pattern[pin] == '1')
                {
                    mustBeHigh |= 1 << pin;
                }
                else if (pattern[pin] == '0')
                {
                    mustBeLow |= 1 << pin;
                }
            }
            int edgePin = _settings.DigitalEdgePin;
            // Starting as true means the pattern-only mode fires where a match begins, never at
            // start when the pattern already matches there.
            bool previousMatch = true;
            for (int i = Math.Max(start, 0); i < words.Length; i++)
            {
                int w = words[i];
                bool match = (w & mustBeHigh) == mustBeHigh && (w & mustBeLow) == 0;
                bool fire;
                // Edge mode needs both a pin number of 0 or more and an edge other than None. It
                // fires where the pattern matches and that pin changes at the same sample.
                if (edgePin >= 0 && _settings.DigitalEdge != DigitalEdge.None)
                {
                    // The first word has no predecessor. When start is above 0, the word just
                    // before start is still used for the comparison.
                    if (i == 0)
                    {
                        fire = false;
                    }
                    else
                    {
                        bool before = (words[i - 1] >> edgePin & 1) == 1;
                        bool now = (w >> edgePin & 1) == 1;
                        bool rising = !before && now;
                        bool falling = before && !now;
                        // Any DigitalEdge value other than Rising or Falling accepts a change in
                        // either direction.
                        bool edge = _settings.DigitalEdge == DigitalEdge.Rising ? rising
                            : _settings.DigitalEdge == DigitalEdge.Falling ? falling : rising || falling;
                        fire = match && edge;
                    }
                }
                else
                {
                    fire = match && !previousMatch;
                }
                if (fire)
                {
                    yield return i;
                }
                previousMatch = match;
            }
        }
    }
}
