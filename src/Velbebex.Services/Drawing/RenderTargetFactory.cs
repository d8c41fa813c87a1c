using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Services.Drawing
{
    /// <summary>Makes <see cref="RenderTarget"/>s.</summary>
    public sealed class RenderTargetFactory : IRenderTargetFactory
    {
        public IRenderTarget FromImage(IImage image, ScaleFactor scale)
        {
            return new RenderTarget(image, scale);
        }
    }
}
