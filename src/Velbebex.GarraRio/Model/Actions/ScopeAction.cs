using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.GarraRio.Model.Actions
{
    /// <summary>
    /// An action: a name, on or off, the event it runs on (optionally limited to some sources),
    /// and its ordered callbacks.
    /// </summary>
    public class ScopeAction : ViewModelBase
    {
        private string _name;
        private bool _isEnabled = true;
        private ActionEventType _eventType = ActionEventType.MaskFail;

        public ScopeAction(string name)
        {
            _name = name;
        }

        public string Name { get => _name; set => SetProperty(ref _name, value); }

        public bool IsEnabled { get => _isEnabled; set => SetProperty(ref _isEnabled, value); }

        public ActionEventType EventType { get => _eventType; set => SetProperty(ref _eventType, value); }

        /// <summary>The masks or measurements whose event runs the action; empty means any.</summary>
        public ObservableCollection<string> EventSources { get; } = new ObservableCollection<string>();

        public ObservableCollection<ActionCallback> Callbacks { get; } = new ObservableCollection<ActionCallback>();

        /// <summary>Whether an event of this type from this source runs the action.</summary>
        public bool Matches(ActionEventType eventType, string source)
        {
            return IsEnabled && eventType == EventType
                && (EventSources.Count == 0 || source == null || EventSources.Contains(source));
        }

        /// <summary>Adds a new callback of a type at the end of the list.</summary>
        public ActionCallback AddCallback(ActionCallbackType type)
        {
            ActionCallback callback;
            switch (type)
            {
                case ActionCallbackType.Save:
                    callback = new SaveBufferCallback();
                    break;
                case ActionCallbackType.Sound:
                    callback = new PlaySoundCallback();
                    break;
                case ActionCallbackType.RunExternal:
                    callback = new RunExternalCallback();
                    break;
                case ActionCallbackType.ExportDecoder:
                    callback = new ExportDecoderCallback();
                    break;
                default:
                    callback = new StopCaptureCallback();
                    break;
            }
            Callbacks.Add(callback);
            return callback;
        }

        /// <summary>Runs the callbacks in order; returns how many did their work.</summary>
        public int Run(ActionContext context, ActionsModel model)
        {
            int done = 0;
            foreach (ActionCallback callback in Callbacks.ToList())
            {
                try
                {
                    if (callback.Execute(context, model))
                    {
                        done++;
                        if (callback is SaveBufferCallback save && model != null)
                        {
                            model.LastSavedPath = save.LastSavedPath;
                        }
                    }
                }
                catch (Exception ex)
                {
                    model?.ReportCallbackFailure(this, callback, ex);
                }
            }
            return done;
        }
    }
}
