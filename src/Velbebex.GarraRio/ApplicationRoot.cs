namespace Velbebex.GarraRio
{
    /// <summary>
    /// The root of the program's model (returned by Bootstrap.Root()): the session.
    /// </summary>
    public sealed class ApplicationRoot
    {
        /// <summary>The session.</summary>
        public ApplicationSession Session { get; } = new ApplicationSession();
    }
}
