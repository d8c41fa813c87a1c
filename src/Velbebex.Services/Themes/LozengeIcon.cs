namespace Velbebex.Services.Themes
{
    /// <summary>
    /// Icon shown on a lozenge.
    /// </summary>
    public abstract class LozengeIcon<T> : ThemedIcon<T> where T : class
    {
        protected LozengeIcon(string name) : base(name)
        {
        }
    }
}
