using System;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// Start of the program's model. This part holds the root (<see cref="Root"/>); the capture
    /// area's part (Bootstrap.Capture.cs) creates the device controller.
    /// </summary>
    public static partial class Bootstrap
    {
        private static readonly Lazy<ApplicationRoot> RootInstance = new Lazy<ApplicationRoot>(() => new ApplicationRoot());

        /// <summary>The root of the program's model; the same instance on every call.</summary>
        public static ApplicationRoot Root() => RootInstance.Value;
    }
}
