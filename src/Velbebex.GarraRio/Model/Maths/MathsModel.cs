using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.GarraRio.Model.Maths
{
    /// <summary>
    /// Shared state of the maths channels: the loaded channels (built-in and created), the library
    /// of saved ones, the channel being edited, and the sources' units and ranges for the guesses.
    /// </summary>
    public class MathsModel
    {
        private readonly MathsLibrary _library;
        private MathsChannel _original;

        public MathsModel() : this(new MathsLibrary())
        {
        }

        public MathsModel(MathsLibrary library)
        {
            _library = library;
            Loaded.Add(new MathsChannel { Name = "-A", Formula = "-A", Colour = "#0000FF", BuiltIn = true });
            Loaded.Add(new MathsChannel { Name = "A+B", Formula = "A+B", Colour = "#FF0000", BuiltIn = true });
            Loaded.Add(new MathsChannel { Name = "A-B", Formula = "A-B", Colour = "#008000", BuiltIn = true });
            Loaded.Add(new MathsChannel { Name = "A*B", Formula = "A*B", Colour = "#800080", BuiltIn = true });
            try
            {
                foreach (var c in _library.Load()) Library.Add(c);
            }
            catch (System.IO.IOException)
            {
            }
        }

        /// <summary>Channels in the loaded section (built-in and created this session).</summary>
        public ObservableCollection<MathsChannel> Loaded { get; } = new ObservableCollection<MathsChannel>();

        /// <summary>Channels saved in the library.</summary>
        public ObservableCollection<MathsChannel> Library { get; } = new ObservableCollection<MathsChannel>();

        public IEnumerable<MathsChannel> All => Loaded.Concat(Library);

        /// <summary>The selected channel, whose scale and offset the library view steps.</summary>
        public MathsChannel Selected { get; set; }

        /// <summary>The channel being edited by the maths wizard.</summary>
        public MathsChannel Editing { get; set; } = new MathsChannel();

        /// <summary>Unit of a source channel by index; volts unless the channels model says otherwise.</summary>
        public Func<int, string> ChannelUnit { get; set; } = i => "V";

        /// <summary>Range of a source channel by index.</summary>
        public Func<int, (double Min, double Max)> ChannelRange { get; set; } = i => (-5, 5);

        public event EventHandler Changed;

        public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>Starts editing a new channel.</summary>
        public MathsChannel BeginNew()
        {
            _original = null;
            Editing = new MathsChannel { Name = "Maths " + (All.Count() + 1) };
            return Editing;
        }

        /// <summary>The channel whose copy is being edited; null while a new channel is edited.</summary>
        public MathsChannel EditingOriginal => _original;

        /// <summary>Starts editing a copy of a channel; <see cref="CommitEditing"/> puts the copy in its place.</summary>
        public MathsChannel BeginEdit(MathsChannel channel)
        {
            _original = channel;
            Editing = channel.Clone();
            return Editing;
        }

        /// <summary>Adds the edited channel (a valid formula only) to the loaded channels and activates it.</summary>
        public bool CommitEditing()
        {
            if (Editing == null || !Editing.IsFormulaValid || string.IsNullOrWhiteSpace(Editing.Name)) return false;
            var list = _original == null ? null : Loaded.Contains(_original) ? Loaded : Library.Contains(_original) ? Library : null;
            if (list != null) list[list.IndexOf(_original)] = Editing;
            if (Selected == _original && _original != null) Selected = Editing;
            _original = null;
            if (!Loaded.Contains(Editing) && !Library.Contains(Editing)) Loaded.Add(Editing);
            Editing.Active = true;
            if (Editing.InLibrary) SaveLibrary();
            RaiseChanged();
            return true;
        }

        public void SaveToLibrary(MathsChannel channel)
        {
            if (channel == null) return;
            channel.InLibrary = true;
            Loaded.Remove(channel);
            if (!Library.Contains(channel)) Library.Add(channel);
            SaveLibrary();
            RaiseChanged();
        }

        public void Delete(MathsChannel channel)
        {
            if (channel == null || channel.BuiltIn) return;
            Loaded.Remove(channel);
            if (Library.Remove(channel)) SaveLibrary();
            if (Selected == channel) Selected = null;
            RaiseChanged();
        }

        public void SaveLibrary()
        {
            try
            {
                _library.Save(Library);
            }
            catch (System.IO.IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>Computes every active channel from a capture.</summary>
        public void ProcessCapture(IReadOnlyList<double[]> channels, double sampleInterval)
        {
            foreach (var c in All.Where(c => c.Active)) c.Compute(channels, sampleInterval);
            RaiseChanged();
        }
    }
}
