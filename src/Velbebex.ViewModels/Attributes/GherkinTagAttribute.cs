using System;

namespace Velbebex.ViewModels.Attributes
{
    /// <summary>
    /// Marks a constructor or class with the test-scenario tags it belongs to; it has no effect at
    /// run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class GherkinTagAttribute : Attribute
    {
        public GherkinTagAttribute(params GherkinTags[] tags)
        {
            Tags = tags ?? new GherkinTags[0];
        }

        public GherkinTags[] Tags { get; }
    }
}
