namespace Velbebex.Services.Themes
{
    /// <summary>
    /// Icon of an options panel tab.
    /// </summary>
    public abstract class OptionsPanelTabIcon<T> : ThemedIcon<T> where T : class
    {
        protected OptionsPanelTabIcon(string name) : base(name)
        {
        }
    }
}
