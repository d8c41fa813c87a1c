using System;
using System.Collections.Generic;
using Velbebex.Interfaces.Table;

namespace GarraRio.GTK.Controls.Table
{
    /// <summary>
    /// Keeps one backend per id: the first request for an id creates it, later requests get the
    /// same one until it is removed.
    /// </summary>
    public abstract class TableBackendStore<T> : ITableBackendStore where T : class, ITableBackend
    {
        private readonly Dictionary<Guid, T> _backends = new Dictionary<Guid, T>();
        private readonly object _lock = new object();

        protected abstract T CreateTableBackend(Guid id);

        public T GetOrCreateTableBackend(Guid id)
        {
            lock (_lock)
            {
                if (!_backends.TryGetValue(id, out var backend))
                {
                    backend = CreateTableBackend(id);
                    _backends.Add(id, backend);
                }
                return backend;
            }
        }

        ITableBackend ITableBackendStore.GetOrCreateTableBackend(Guid id) => GetOrCreateTableBackend(id);

        public void RemoveTableBackend(Guid id)
        {
            T backend;
            lock (_lock)
            {
                if (!_backends.TryGetValue(id, out backend)) return;
                _backends.Remove(id);
            }
            backend.Dispose();
        }
    }
}
