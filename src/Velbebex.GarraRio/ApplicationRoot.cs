namespace Velbebex.GarraRio
{
    /// <summary>
    /// The root of the program's model (returned by Bootstrap.c()): the session.
    /// </summary>
    public sealed class ApplicationRoot
    {
        /// <summary>The session.</summary>
        public ApplicationSession ck { get; } = new ApplicationSession();
    }
}
