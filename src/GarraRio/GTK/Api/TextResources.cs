namespace GarraRio.GTK.Api
{
    /// <summary>Resource keys of captions shared by the GTK views.</summary>
    public static class TextResources
    {
        public static class Captions
        {
            public static class Rulers
            {
                public const string Boundaries = "Rulers.Boundaries";
                public const string Partitions = "Rulers.Partitions";
                public const string Wrap = "Rulers.Wrap";
            }
        }
    }
}
