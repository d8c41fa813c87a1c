using Velbebex.Common.Types.Drawing;

namespace Velbebex.Common.Types.Mouse
{
    /// <summary>A mouse event as the views pass it to view models: position, buttons and wheel delta.</summary>
    public sealed class MouseInput
    {
        public MouseInput(Point location, MouseButtons buttons, int delta)
        {
            Location = location;
            Buttons = buttons;
            Delta = delta;
        }

        public Point Location { get; }

        public MouseButtons Buttons { get; }

        /// <summary>Wheel delta: +120 per notch up, -120 per notch down.</summary>
        public int Delta { get; }

        public bool IsDown => (Buttons & MouseButtons.Down) != 0;

        public bool IsUp => (Buttons & MouseButtons.Up) != 0;

        public bool IsLeft => (Buttons & MouseButtons.Left) != 0;
    }
}
