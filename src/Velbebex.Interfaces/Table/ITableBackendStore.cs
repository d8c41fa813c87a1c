using System;

namespace Velbebex.Interfaces.Table
{
    /// <summary>Hands out one table backend per id, so a table's owner and its view meet.</summary>
    public interface ITableBackendStore
    {
        ITableBackend GetOrCreateTableBackend(Guid id);

        /// <summary>Disposes and forgets the backend of the id, if any.</summary>
        void RemoveTableBackend(Guid id);
    }
}
