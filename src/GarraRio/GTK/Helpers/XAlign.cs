/*
 * Named fractions for horizontal alignment: 0 is left, 0.5 is centre and 1 is right.
 */
namespace GarraRio.GTK.Helpers
{
    public static class XAlign
    {
        public static readonly float Left = 0.0f;
        public static readonly float Center = 0.5f;
        public static readonly float Right = 1.0f;
    }
}
