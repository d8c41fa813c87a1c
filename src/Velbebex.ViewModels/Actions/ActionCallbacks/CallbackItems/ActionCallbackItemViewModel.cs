/*
 * Builds the list entry for one action callback, adding the option editors that fit the callback's
 * concrete type, and keeps the entry's label in step with the callback. The constructor picks the
 * editors by matching the callback's runtime type, and creates the remove button alongside them.
 * Any property change on the callback re-raises Name, so the label follows edits made in the
 * option editors. Dispose undoes the subscription and disposes the remove button and every option
 * editor that this item created, so all of them live exactly as long as the item.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.Model.Actions;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems
{
    /// <summary>
    /// One callback in an action's list: its type, a name for the list (its file or program),
    /// its options and its remove button.
    /// </summary>
    public class ActionCallbackItemViewModel : ActionViewModelBase
    {
        public ActionCallbackItemViewModel(ScopeAction action, ActionCallback callback, ActionsModel model = null) : base(action, model)
        {
            Callback = callback;
            // The remove button gets the Model property as set up by the base constructor, not the
            // raw parameter, so it works on the same model as this item.
            RemoveCallbackViewModel = new ActionRemoveCallbackViewModel(action, callback, Model);
            // CallbackOptions is already created by its initializer when this runs, so Add is safe
            // here; a callback type not listed below gets no option editors, only the remove
            // button.
            switch (callback)
            {
                case SaveBufferCallback save:
                    CallbackOptions.Add(new SaveCallbackLocationViewModel(save));
                    CallbackOptions.Add(new SaveCallbackSavePreferenceViewModel(save));
                    break;
                case PlaySoundCallback sound:
                    CallbackOptions.Add(new SoundCallbackSoundPreferenceViewModel(sound));
                    break;
                case RunExternalCallback run:
                    CallbackOptions.Add(new RunExternalCallbackLocationViewModel(run));
                    CallbackOptions.Add(new RunExternalCallbackArgumentsViewModel(run));
                    break;
                case ExportDecoderCallback export:
                    CallbackOptions.Add(new ExportDecoderCallbackLocationViewModel(export));
                    CallbackOptions.Add(new ExportDecoderCallbackSourcesViewModel(export, Model));
                    break;
            }
            // Subscribing last means no Name change can be raised while the option list is still
            // being filled.
            Callback.PropertyChanged += OnCallbackChanged;
        }

        public ActionCallback Callback { get; }

        public string CallbackId => Callback.Type.ToString();

        /// <summary>The file or program the callback uses, or empty (the list shows the type's text).</summary>
        public string Name
        {
            get
            {
                // Only the file or program name is shown, without its folder, so "C:\logs\run.csv"
                // appears as "run.csv"; a null path becomes an empty name rather than an
                // exception.
                switch (Callback)
                {
                    case SaveBufferCallback save:
                        return System.IO.Path.GetFileName(save.Location ?? string.Empty);
                    case PlaySoundCallback sound:
                        // A custom sound shows its file name, and a built-in one shows the stored
                        // sound name as is.
                        return sound.UseCustomFile ? System.IO.Path.GetFileName(sound.CustomFile ?? string.Empty) : sound.BuiltInSound;
                    case RunExternalCallback run:
                        return System.IO.Path.GetFileName(run.AppLocation ?? string.Empty);
                    case ExportDecoderCallback export:
                        return System.IO.Path.GetFileName(export.Location ?? string.Empty);
                    default:
                        return string.Empty;
                }
            }
        }

        public ObservableCollection<ViewModelBase> CallbackOptions { get; } = new ObservableCollection<ViewModelBase>();

        public ActionRemoveCallbackViewModel RemoveCallbackViewModel { get; }

        /// <summary>
        /// Any callback property raises Name, whatever its name, since the label depends on several
        /// properties; nothing is raised once the item is disposed.
        /// </summary>
        private void OnCallbackChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                RaisePropertyChanged(nameof(Name));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Callback.PropertyChanged -= OnCallbackChanged;
                RemoveCallbackViewModel.Dispose();
                foreach (ViewModelBase option in CallbackOptions)
                {
                    option.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
