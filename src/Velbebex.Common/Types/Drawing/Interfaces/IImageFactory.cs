namespace Velbebex.Common.Types.Drawing.Interfaces
{
    /// <summary>Makes images from the program's image resources.</summary>
    public interface IImageFactory
    {
        /// <summary>The image whose resource key is <paramref name="resourceId"/>, or null when there is none.</summary>
        IImage FromResourceId(string resourceId);

        /// <summary>A new transparent image of the given size.</summary>
        IImage Create(int width, int height);
    }
}
