namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>A maths channel's entry in the properties sheet, which puts it in the maths channels' panel.</summary>
    public interface IMathsChannelGroupViewModel
    {
    }
}
