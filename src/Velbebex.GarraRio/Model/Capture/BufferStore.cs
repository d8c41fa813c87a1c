using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// The circular store of captured buffers: holds at most <see cref="MaxBuffers"/>, dropping
    /// the oldest past that. Keeps the selected buffer (the one shown). Thread-safe.
    /// </summary>
    public sealed class BufferStore
    {
        public const int MinMaxBuffers = 1;
        public const int MaxMaxBuffers = 10000;

        private readonly LinkedList<CaptureBuffer> _buffers = new LinkedList<CaptureBuffer>();
        private readonly object _lock = new object();
        private int _maxBuffers = 32;
        private int _selectedIndex = -1;
        private int _nextNumber = 1;

        /// <summary>Raised after a buffer is added or grows, the store is cleared or trimmed, or the selection moves.</summary>
        public event EventHandler Changed;

        public int MaxBuffers
        {
            get => _maxBuffers;
            set
            {
                value = Math.Max(MinMaxBuffers, Math.Min(MaxMaxBuffers, value));
                lock (_lock)
                {
                    if (_maxBuffers == value) return;
                    _maxBuffers = value;
                    Trim();
                }

                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public int Count
        {
            get { lock (_lock) return _buffers.Count; }
        }

        /// <summary>Index (0 = oldest) of the selected buffer, -1 when empty.</summary>
        public int SelectedIndex
        {
            get { lock (_lock) return _selectedIndex; }
            set
            {
                lock (_lock)
                {
                    if (_buffers.Count == 0) return;
                    value = Math.Max(0, Math.Min(_buffers.Count - 1, value));
                    if (_selectedIndex == value) return;
                    _selectedIndex = value;
                }

                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public CaptureBuffer Selected
        {
            get { lock (_lock) return _selectedIndex < 0 ? null : At(_selectedIndex); }
        }

        public CaptureBuffer Latest
        {
            get { lock (_lock) return _buffers.Last?.Value; }
        }

        public CaptureBuffer this[int index]
        {
            get { lock (_lock) return At(index); }
        }

        /// <summary>All buffers, oldest first.</summary>
        public IReadOnlyList<CaptureBuffer> ToList()
        {
            lock (_lock) return new List<CaptureBuffer>(_buffers);
        }

        /// <summary>Adds a buffer as the newest and selects it; drops the oldest past MaxBuffers.</summary>
        public void Add(CaptureBuffer buffer)
        {
            lock (_lock)
            {
                buffer.Number = _nextNumber++;
                _buffers.AddLast(buffer);
                Trim();
                _selectedIndex = _buffers.Count - 1;
            }

            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Tells the listeners that the newest buffer's samples grew (streaming).</summary>
        public void NotifyGrown() => Changed?.Invoke(this, EventArgs.Empty);

        public void Clear()
        {
            lock (_lock)
            {
                _buffers.Clear();
                _selectedIndex = -1;
                _nextNumber = 1;
            }

            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void Trim()
        {
            while (_buffers.Count > _maxBuffers)
            {
                _buffers.RemoveFirst();
            }

            if (_selectedIndex >= _buffers.Count)
            {
                _selectedIndex = _buffers.Count - 1;
            }
        }

        private CaptureBuffer At(int index)
        {
            if (index < 0 || index >= _buffers.Count) return null;
            var node = _buffers.First;
            for (int i = 0; i < index; i++) node = node.Next;
            return node.Value;
        }
    }
}
