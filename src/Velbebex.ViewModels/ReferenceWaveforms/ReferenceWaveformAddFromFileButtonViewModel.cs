using System;
using System.IO;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>The add button that loads a reference waveform saved to a file.</summary>
    public class ReferenceWaveformAddFromFileButtonViewModel : AddButtonViewModelBase
    {
        private readonly ReferenceWaveformsModel _model;

        public ReferenceWaveformAddFromFileButtonViewModel(ReferenceWaveformsModel model)
        {
            _model = model;
            CreateReferenceWaveform = new RelayCommand(() => LoadFrom(ShowOpenDialog?.Invoke()));
        }

        /// <summary>Asks for the file to load.</summary>
        public static Func<string> ShowOpenDialog { get; set; } = ReferenceWaveformFileChooser.ChooseOpen;

        public override string Name => "File";
        public override bool IsDataAvailable => true;
        public override ICommand CreateReferenceWaveform { get; }

        /// <summary>Adds the reference saved in the file; false when it cannot be read.</summary>
        public bool LoadFrom(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            try
            {
                _model.Add(ReferenceWaveform.Load(path));
                return true;
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is UnauthorizedAccessException || e is InvalidDataException)
            {
                return false;
            }
        }
    }
}
