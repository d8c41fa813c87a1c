namespace Velbebex.MVVM.Base.EventArgs
{
    /// <summary>A value that changed, with its old and new value.</summary>
    public class ValueChangedEventArgs<T> : System.EventArgs
    {
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
