using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds
{
    /// <summary>
    /// The custom WAV file choice of the sound callback: selecting it plays the file; the open
    /// button asks for the file.
    /// </summary>
    public class SoundCustomFilePreferenceViewModel : SoundPreferenceItemViewModel
    {
        public SoundCustomFilePreferenceViewModel(PlaySoundCallback callback) : base(callback, "Actions.Callback_Sound_CustomFile")
        {
            SelectFile = new RelayCommand(() =>
            {
                string path = ChooseFile?.Invoke(Callback.CustomFile);
                if (!string.IsNullOrWhiteSpace(path))
                {
                    Callback.CustomFile = path;
                    Callback.UseCustomFile = true;
                }
            });
        }

        public ICommand SelectFile { get; }

        /// <summary>Asks for the WAV file (gets the current path); null or empty cancels.</summary>
        public Func<string, string> ChooseFile { get; set; } = ActionFileChooser.ChooseOpen;

        public string Filename => string.IsNullOrWhiteSpace(Callback.CustomFile) ? null : System.IO.Path.GetFileName(Callback.CustomFile);

        /// <summary>The text shown while no file is chosen.</summary>
        public string DefaultResourceId => "Actions.Callback_Sound_NoFile";

        public override bool IsSelected => Callback.UseCustomFile;

        protected override void OnSelect()
        {
            if (string.IsNullOrWhiteSpace(Callback.CustomFile))
            {
                SelectFile.Execute(null);
            }
            else
            {
                Callback.UseCustomFile = true;
            }
        }
    }
}
