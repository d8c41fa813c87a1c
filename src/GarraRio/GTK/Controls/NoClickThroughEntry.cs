/*
 * Text entry that can upper-case each insertion and swallows every mouse button release.
 */
namespace GarraRio.GTK.Controls
{
    using Gdk;
    using Gtk;

    public class NoClickThroughEntry : Entry // to prevent glade windows from doing stuff when clicked
    {
        bool forceUpperCase = false;
        public bool ForceUpperCase
        {
            get => forceUpperCase;
            set
            {
                forceUpperCase = value;
            }
        }

        protected override void OnTextInserted(string new_text, ref int position)
        {
            if (ForceUpperCase)
            {
                // ToUpper follows the current culture.
                new_text = new_text.ToUpper();
            }

            base.OnTextInserted(new_text, ref position);
        }

        protected override bool OnButtonReleaseEvent(EventButton evnt)
        {
            // Returning true marks the release as handled, so GTK stops propagating it to parent
            // widgets.
            return true;
        }
    }
}
