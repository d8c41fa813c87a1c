using Velbebex.MVVM.Base;

namespace Velbebex.GarraRio.Model.Actions
{
    /// <summary>
    /// One step of an action. Callbacks run in list order when the action's event fires; a
    /// failing callback does not stop the ones after it.
    /// </summary>
    public abstract class ActionCallback : ViewModelBase
    {
        protected ActionCallback(ActionCallbackType type)
        {
            Type = type;
        }

        public ActionCallbackType Type { get; }

        /// <summary>Runs the callback; returns false when it could not do its work.</summary>
        public abstract bool Execute(ActionContext context, ActionsModel model);
    }
}
