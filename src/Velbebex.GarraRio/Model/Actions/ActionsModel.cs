using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Common.Interfaces;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.MVVM.Base;

namespace Velbebex.GarraRio.Model.Actions
{
    /// <summary>
    /// The actions and what they need to run: whether external code may run, the sound factory,
    /// how to stop the capture, the latest buffer and the decoded-data exporter.
    /// </summary>
    public class ActionsModel : ViewModelBase
    {
        public const int MaxNameLength = 30;

        private bool _allowExternalCode;
        private bool _isEnabled = true;
        private ISoundFactory _soundFactory;

        /// <summary>Raised when a callback throws (the action goes on with the next callback).</summary>
        public event EventHandler<Exception> CallbackFailed;

        public ObservableCollection<ScopeAction> Actions { get; } = new ObservableCollection<ScopeAction>();

        /// <summary>Run-external callbacks start programs only while this is on.</summary>
        public bool AllowExternalCode { get => _allowExternalCode; set => SetProperty(ref _allowExternalCode, value); }

        /// <summary>All actions on or off.</summary>
        public bool IsEnabled { get => _isEnabled; set => SetProperty(ref _isEnabled, value); }

        /// <summary>The sound factory; when not set, the one <see cref="SoundFactorySource"/> gives.</summary>
        public ISoundFactory SoundFactory
        {
            get => _soundFactory ?? SoundFactorySource?.Invoke();
            set => _soundFactory = value;
        }

        /// <summary>Gives the sound factory when it is needed (it is registered after the models).</summary>
        public Func<ISoundFactory> SoundFactorySource { get; set; }

        public Action StopCapture { get; set; }

        public Func<CaptureBuffer> LatestBufferSource { get; set; }

        public CaptureBuffer LatestBuffer => LatestBufferSource?.Invoke();

        /// <summary>Writes the decoded data of the named decoders to a file; set by the serial-decoding area.</summary>
        public Func<IReadOnlyList<string>, string, bool> DecodedDataExporter { get; set; }

        /// <summary>The names of the decoders that can be exported; set by the serial-decoding area.</summary>
        public Func<IEnumerable<string>> AvailableDecoders { get; set; } = () => Enumerable.Empty<string>();

        /// <summary>The file the last save callback wrote (run-external arguments can name it).</summary>
        public string LastSavedPath { get; internal set; }

        public ScopeAction Create()
        {
            int n = Actions.Count + 1;
            while (Actions.Any(a => a.Name == "Action " + n))
            {
                n++;
            }
            ScopeAction action = new ScopeAction("Action " + n);
            Actions.Add(action);
            return action;
        }

        public void Remove(ScopeAction action)
        {
            Actions.Remove(action);
        }

        /// <summary>A name is valid when not blank, not too long and not used by another action.</summary>
        public bool IsValidName(string name, ScopeAction forAction)
        {
            return !string.IsNullOrWhiteSpace(name) && name.Trim().Length <= MaxNameLength
                && !Actions.Any(a => a != forAction && string.Equals(a.Name, name.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Renames an action; false (and no change) when the name is refused.</summary>
        public bool TryRename(ScopeAction action, string name)
        {
            if (!IsValidName(name, action))
            {
                return false;
            }
            action.Name = name.Trim();
            return true;
        }

        /// <summary>Runs every enabled action that listens to the event, in list order.</summary>
        public int Raise(ActionEventType eventType, string source, CaptureBuffer buffer)
        {
            if (!IsEnabled)
            {
                return 0;
            }
            ActionContext context = new ActionContext(eventType, source, buffer ?? LatestBuffer);
            int ran = 0;
            foreach (ScopeAction action in Actions.ToList())
            {
                if (action.Matches(eventType, source))
                {
                    action.Run(context, this);
                    ran++;
                }
            }
            return ran;
        }

        internal void ReportCallbackFailure(ScopeAction action, ActionCallback callback, Exception ex)
        {
            CallbackFailed?.Invoke(this, ex);
        }
    }
}
