namespace Velbebex.Common.Types.Drawing
{
    /// <summary>
    /// The factor by which logical sizes are scaled to device pixels; the default is 1 in both
    /// directions.
    /// </summary>
    public readonly struct ScaleFactor
    {
        public ScaleFactor(float x, float y)
        {
            _x = x;
            _y = y;
            _isSet = true;
        }

        private readonly float _x;
        private readonly float _y;
        private readonly bool _isSet;

        public float X => _isSet ? _x : 1f;

        public float Y => _isSet ? _y : 1f;
    }
}
