using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// Zoom and pan of the graph: a factor per axis (1-2-5 steps from 1) and the visible window
    /// as fractions of the full view. Keeps an undo stack of earlier states.
    /// </summary>
    public sealed class ZoomState
    {
        public const double MaxZoom = 1000;

        private readonly Stack<(double zx, double zy, double x0, double y0)> _undo = new Stack<(double, double, double, double)>();

        private ZoomTool _tool = ZoomTool.Pointer;

        public event EventHandler Changed;

        /// <summary>What dragging on the graph does.</summary>
        public ZoomTool Tool
        {
            get => _tool;
            set
            {
                if (_tool == value) return;
                _tool = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public double ZoomX { get; private set; } = 1;

        public double ZoomY { get; private set; } = 1;

        /// <summary>Left edge of the visible window, as a fraction (0..1) of the full width.</summary>
        public double OffsetX { get; private set; }

        /// <summary>Top edge of the visible window, as a fraction (0..1) of the full height.</summary>
        public double OffsetY { get; private set; }

        public double VisibleWidth => 1 / ZoomX;

        public double VisibleHeight => 1 / ZoomY;

        public bool CanUndo => _undo.Count > 0;

        public bool IsZoomed => ZoomX > 1 || ZoomY > 1;

        /// <summary>The next 1-2-5 factor above (steps &gt; 0) or below (steps &lt; 0) this one, never below 1.</summary>
        public static double StepFactor(double factor, int steps)
        {
            var list = TimebaseCalculator.OneTwoFive(1, MaxZoom);
            int i = TimebaseModel.IndexOf(list, factor) + steps;
            return list[Math.Max(0, Math.Min(list.Count - 1, i))];
        }

        public void ZoomInX() => SetZoom(StepFactor(ZoomX, 1), ZoomY);

        public void ZoomOutX() => SetZoom(StepFactor(ZoomX, -1), ZoomY);

        public void ZoomInY() => SetZoom(ZoomX, StepFactor(ZoomY, 1));

        public void ZoomOutY() => SetZoom(ZoomX, StepFactor(ZoomY, -1));

        /// <summary>Sets both factors, keeping the centre of the visible window.</summary>
        public void SetZoom(double zoomX, double zoomY)
        {
            zoomX = Clamp(zoomX, 1, MaxZoom);
            zoomY = Clamp(zoomY, 1, MaxZoom);
            if (zoomX == ZoomX && zoomY == ZoomY) return;
            Push();
            double cx = OffsetX + VisibleWidth / 2;
            double cy = OffsetY + VisibleHeight / 2;
            ZoomX = zoomX;
            ZoomY = zoomY;
            Place(cx - VisibleWidth / 2, cy - VisibleHeight / 2);
        }

        /// <summary>Zooms to a rectangle given as fractions (0..1) of the visible window.</summary>
        public void ZoomToRectangle(double x0, double y0, double x1, double y1)
        {
            double w = Math.Abs(x1 - x0), h = Math.Abs(y1 - y0);
            if (w < 1e-6 || h < 1e-6) return;
            Push();
            double left = OffsetX + Math.Min(x0, x1) * VisibleWidth;
            double top = OffsetY + Math.Min(y0, y1) * VisibleHeight;
            ZoomX = Clamp(ZoomX / w, 1, MaxZoom);
            ZoomY = Clamp(ZoomY / h, 1, MaxZoom);
            Place(left, top);
        }

        /// <summary>Moves the visible window by fractions of its own size.</summary>
        public void Pan(double dx, double dy)
        {
            Place(OffsetX + dx * VisibleWidth, OffsetY + dy * VisibleHeight);
        }

        /// <summary>Places the visible window's top-left corner (fractions of the full view).</summary>
        public void MoveTo(double offsetX, double offsetY) => Place(offsetX, offsetY);

        public void Undo()
        {
            if (_undo.Count == 0) return;
            var s = _undo.Pop();
            ZoomX = s.zx; ZoomY = s.zy; OffsetX = s.x0; OffsetY = s.y0;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void ZoomOutFull()
        {
            if (!IsZoomed && OffsetX == 0 && OffsetY == 0) return;
            Push();
            ZoomX = ZoomY = 1;
            OffsetX = OffsetY = 0;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void Push() => _undo.Push((ZoomX, ZoomY, OffsetX, OffsetY));

        private void Place(double x0, double y0)
        {
            OffsetX = Clamp(x0, 0, 1 - VisibleWidth);
            OffsetY = Clamp(y0, 0, 1 - VisibleHeight);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private static double Clamp(double v, double min, double max) => v < min ? min : v > max ? max : v;
    }
}
