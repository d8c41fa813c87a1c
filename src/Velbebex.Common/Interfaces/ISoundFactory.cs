namespace Velbebex.Common.Interfaces
{
    /// <summary>Makes sounds; null where the platform cannot play them.</summary>
    public interface ISoundFactory
    {
        ISound CreateFromFile(string filePath);

        /// <summary>A sound shipped with the program, by resource name.</summary>
        ISound CreateFromResource(string resourceName);
    }
}
