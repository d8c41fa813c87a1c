namespace Velbebex.Services.Themes
{
    /// <summary>
    /// Icon for a window title bar.
    /// </summary>
    public abstract class TitleBarIcon<T> : ThemedIcon<T> where T : class
    {
        protected TitleBarIcon(string name) : base(name)
        {
        }
    }
}
