/*
 * Maps pixel formats to a channel count and converts an image's colors to or from the native order
 * through a render target. Both Mix methods resolve an IRenderTargetFactory from the default IoC
 * container and wrap the image in a render target with a default scale factor. They then run the
 * mix on that target and dispose it when the method returns.
 */
using System;

namespace GarraRioViews;

internal static class PixelFormatHelpers
{
    public static int GetChannelCount(Velbebex.Common.Types.Drawing.Enums.PixelFormat format)
    {
        // The count is not the number of color components. Indexed formats of any depth give 1,
        // every 16-bit format gives 2, and 32-bit RGB without alpha gives 4. For example,
        // Format16bppRgb565 returns 2.
        switch (format)
        {
            case Velbebex.Common.Types.Drawing.Enums.PixelFormat.Format1bppIndexed:
            case Velbebex.Common.Types.Drawing.Enums.PixelFormat.Format4bppIndexed:
            case Velbebex.Common.Types.Drawing.Enums.PixelFormat.Format8bppIndexed:
                return 1;
            case Velbebex.Common.Types.Drawing.Enums.PixelFormat.Format16bppRgb555:
            case Velbebex.Common.Types.Drawing.Enums.PixelFormat.Format16bppRgb565:
            case Velbebex.Common.Types.Drawing.Enums.PixelFormat.Format16bppArgb1555:
            case Velbebex.Common.Types.Drawing.Enums.PixelFormat.Format16bppGrayScale:
                return 2;
            case Velbebex.Common.Types.Drawing.Enums.PixelFormat.Format24bppRgb:
                return 3;
            case Velbebex.Common.Types.Drawing.Enums.PixelFormat.Format32bppRgb:
            case Velbebex.Common.Types.Drawing.Enums.PixelFormat.Format32bppPArgb:
            case Velbebex.Common.Types.Drawing.Enums.PixelFormat.Format32bppArgb:
                return 4;
            // Any format not listed here throws NotImplementedException.
            default:
                throw new NotImplementedException("Channel Number unsupported");
        }
    }

    /// <summary>
    /// Runs MixColorsFromNative on a render target built over the image.
    /// </summary>
    public static void MixFromNativeColors(this Velbebex.Common.Types.Drawing.Interfaces.IImage coloredImage)
    {
        using Velbebex.Common.Types.Drawing.Interfaces.IRenderTarget sweepGenImageTarget = Velbebex.MVVM.IoC.VelbebexIoC.Default.
            Resolve<Velbebex.Common.Types.Drawing.Interfaces.IRenderTargetFactory>(Velbebex.MVVM.IoC.VelbebexIoC.DefaultInstanceName).
            FromImage(coloredImage, new Velbebex.Common.Types.Drawing.ScaleFactor());

        sweepGenImageTarget.MixColorsFromNative();
    }

    /// <summary>
    /// Runs MixColorsToNative on a render target built over the image.
    /// </summary>
    public static void MixToNativeColors(this Velbebex.Common.Types.Drawing.Interfaces.IImage coloredImage)
    {
        using Velbebex.Common.Types.Drawing.Interfaces.IRenderTarget sweepGenImageTarget = Velbebex.MVVM.IoC.VelbebexIoC.Default.
            Resolve<Velbebex.Common.Types.Drawing.Interfaces.IRenderTargetFactory>(Velbebex.MVVM.IoC.VelbebexIoC.DefaultInstanceName).
            FromImage(coloredImage, new Velbebex.Common.Types.Drawing.ScaleFactor());

        sweepGenImageTarget.MixColorsToNative();
    }
}
