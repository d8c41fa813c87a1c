namespace Velbebex.GarraRio.Reactive.DataSources
{
    /// <summary>An analog channel as a decoder input's data source.</summary>
    public sealed class ChannelDataSource : IDataSourceOptionsSet
    {
        public ChannelDataSource(int index, string name)
        {
            Index = index;
            NameOption = new DataSourceNameOption(name);
        }

        public int Index { get; }

        public DataSourceNameOption NameOption { get; }
    }
}
