/*
 * Action callback that stops the capture through the model's StopCapture action and reports
 * whether that was possible.
 */
namespace Velbebex.GarraRio.Model.Actions
{
    /// <summary>Stops the capture.</summary>
    public class StopCaptureCallback : ActionCallback
    {
        public StopCaptureCallback() : base(ActionCallbackType.StopCapture)
        {
        }

        public override bool Execute(ActionContext context, ActionsModel model)
        {
            // False when there is no model or no StopCapture handler.
            if (model?.StopCapture == null)
            {
                return false;
            }
            model.StopCapture();
            return true;
        }
    }
}
