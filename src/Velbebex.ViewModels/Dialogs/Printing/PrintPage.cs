using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.ViewModels.Dialogs.Printing
{
    /// <summary>One printed page: the page drawn as an image (header, graph and footer).</summary>
    public sealed class PrintPage
    {
        public PrintPage(IImage graph)
        {
            Graph = graph;
        }

        public IImage Graph { get; }
    }
}
