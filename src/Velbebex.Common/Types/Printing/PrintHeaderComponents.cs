using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.Common.Types.Printing
{
    /// <summary>What a printed page's header shows: the wide logo and the square logo (either may be null).</summary>
    public sealed class PrintHeaderComponents
    {
        public PrintHeaderComponents(IImage horizontalLogo, IImage logo)
        {
            HorizontalLogo = horizontalLogo;
            Logo = logo;
        }

        public IImage HorizontalLogo { get; }

        public IImage Logo { get; }
    }
}
