namespace Velbebex.Interfaces.ViewModels
{
    /// <summary>
    /// Work whose progress is shown: its name (localisation key), its target and how far it has
    /// come.
    /// </summary>
    public interface IProgressItem
    {
        string Name { get; }

        int Target { get; }

        int Progress { get; }
    }
}
