/*
 * Named fractions for vertical alignment: 0 is top, 0.5 is centre and 1 is bottom.
 */
namespace GarraRio.GTK.Helpers
{
    public static class YAlign
    {
        public static readonly float Top = 0.0f;
        public static readonly float Center = 0.5f;
        public static readonly float Bottom = 1.0f;
    }
}
