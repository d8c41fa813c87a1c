using System;
using Velbebex.Common.Types.Drawing;

namespace Velbebex.GarraRio.Reactive.Annotations
{
    /// <summary>
    /// Maps between positions on the drawing area in pixels and positions as proportions (0 to 1)
    /// of its size, following the area as it changes size.
    /// </summary>
    public sealed class ProportionalCoordinatesMap : IDisposable
    {
        private readonly IDisposable _subscription;
        private RectangleF _area;

        public ProportionalCoordinatesMap(IObservable<RectangleF> area)
        {
            _subscription = area?.Subscribe(a => _area = a);
        }

        public RectangleF Area => _area;

        public double ProportionalXToAbsolute(double proportionalX) => _area.X + proportionalX * _area.Width;

        public double ProportionalYToAbsolute(double proportionalY) => _area.Y + proportionalY * _area.Height;

        public double AbsoluteXToProportional(double x) => _area.Width > 0 ? (x - _area.X) / _area.Width : 0;

        public double AbsoluteYToProportional(double y) => _area.Height > 0 ? (y - _area.Y) / _area.Height : 0;

        public void Dispose() => _subscription?.Dispose();
    }
}
