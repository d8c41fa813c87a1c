namespace Velbebex.Services.FeatureFlagging
{
    /// <summary>A source of feature flag values.</summary>
    public interface IFeatureFlagProvider
    {
        /// <summary>The flag's text, or null when this source does not set it.</summary>
        string GetValue(string name);
    }
}
