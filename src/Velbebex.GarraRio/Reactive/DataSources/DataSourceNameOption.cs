namespace Velbebex.GarraRio.Reactive.DataSources
{
    /// <summary>The name of a data source (a channel letter).</summary>
    public sealed class DataSourceNameOption
    {
        public DataSourceNameOption(string value)
        {
            CurrentValue = value;
        }

        public string CurrentValue { get; }
    }
}
