namespace Velbebex.MVVM.Binding
{
    /// <summary>Which way a <see cref="BindingSpec{TWidget,T}"/> carries values.</summary>
    public enum BindingDirection
    {
        /// <summary>From the view model to the widget only.</summary>
        OneWay,

        /// <summary>From the view model to the widget, and back on each item of the widget's change observable.</summary>
        TwoWay,

        /// <summary>From the widget back to the view model only.</summary>
        OneWayToSource
    }
}
