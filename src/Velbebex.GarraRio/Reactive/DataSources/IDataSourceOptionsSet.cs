namespace Velbebex.GarraRio.Reactive.DataSources
{
    /// <summary>The data source a decoder input reads, as its options: for now its name.</summary>
    public interface IDataSourceOptionsSet
    {
        DataSourceNameOption NameOption { get; }
    }
}
