namespace Velbebex.Common.Types.Drawing.Interfaces
{
    /// <summary>Makes render targets on images.</summary>
    public interface IRenderTargetFactory
    {
        IRenderTarget FromImage(IImage image, ScaleFactor scale);
    }
}
