using Velbebex.MVVM.IoC;

namespace Velbebex.Helpers.IoC
{
    /// <summary>Look-ups in the application's container that tolerate a missing registration.</summary>
    public static class IoCHelpers
    {
        /// <summary>The registered <typeparamref name="T"/>, or null when nothing is registered for it.</summary>
        public static T ResolveOrDefault<T>() where T : class =>
            VelbebexIoC.Default.IsRegistered<T>() ? VelbebexIoC.Default.Resolve<T>() : null;
    }
}
