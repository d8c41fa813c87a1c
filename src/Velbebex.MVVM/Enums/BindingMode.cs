namespace Velbebex.MVVM.Enums
{
    /// <summary>The direction of a binding.</summary>
    public enum BindingMode
    {
        /// <summary>From the view model to the widget (AttachPropertyUp).</summary>
        OneWay,

        /// <summary>Both ways (AttachProperty).</summary>
        TwoWay
    }
}
