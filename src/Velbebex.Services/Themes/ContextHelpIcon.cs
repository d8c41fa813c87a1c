namespace Velbebex.Services.Themes
{
    /// <summary>
    /// Icon of a context-help button.
    /// </summary>
    public abstract class ContextHelpIcon<T> : ThemedIcon<T> where T : class
    {
        protected ContextHelpIcon(string name) : base(name)
        {
        }
    }
}
