namespace Velbebex.Interfaces.IoC
{
    /// <summary>Makes a new <typeparamref name="T"/> on each call, where the container would give one shared instance.</summary>
    public interface IInstanceFactory<out T>
    {
        T Create();
    }
}
