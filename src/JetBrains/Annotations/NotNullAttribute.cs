namespace JetBrains.Annotations
{
    /// <summary>
    /// Code-analysis hint: the value is never null. It has no effect at run time.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method | System.AttributeTargets.Parameter | System.AttributeTargets.Property
        | System.AttributeTargets.Delegate | System.AttributeTargets.Field | System.AttributeTargets.Event
        | System.AttributeTargets.Class | System.AttributeTargets.Interface | System.AttributeTargets.GenericParameter)]
    internal sealed class NotNullAttribute : System.Attribute
    {
    }
}
