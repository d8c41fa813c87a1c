namespace Velbebex.Services.Themes
{
    /// <summary>
    /// Icon for the up and down (plus and minus) buttons.
    /// </summary>
    public abstract class UpDownIcon<T> : ThemedIcon<T> where T : class
    {
        protected UpDownIcon(string name) : base(name)
        {
        }
    }
}
