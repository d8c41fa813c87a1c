/*
 * Names the window functions that FFT-based measurements can choose from; their numeric values
 * follow the listed order from zero.
 */
namespace Velbebex.GarraRio.Model.Measurements
{
    /// <summary>The standard FFT window functions.</summary>
    public enum WindowFunction
    {
        Rectangular,
        Hann,
        Hamming,
        Blackman,
        BlackmanHarris,
        FlatTop,
        Gaussian,
        Triangular
    }
}
