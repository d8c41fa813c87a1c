using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Velbebex.Common.Types.Collections
{
    /// <summary>
    /// A read-only view of an observable list whose change notifications arrive on the main
    /// (GTK) thread, so views can rebuild their widgets in the handler. Covariant: a collection of
    /// derived view models can be read as a collection of their base type.
    /// </summary>
    public interface ISynchronizedCollection<out T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
    }
}
