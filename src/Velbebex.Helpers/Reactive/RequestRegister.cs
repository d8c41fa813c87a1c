using System;

namespace Velbebex.Helpers.Reactive
{
    /// <summary>
    /// Holds one pending request (such as a viewport member being docked or moved) from the
    /// moment it is made until the part that carries it out completes it.
    /// </summary>
    public class RequestRegister<T> where T : class
    {
        private readonly object _sync = new object();
        private T _request;
        private Action _onComplete;

        /// <summary>The pending request, or null.</summary>
        public T Request
        {
            get
            {
                lock (_sync)
                {
                    return _request;
                }
            }
        }

        /// <summary>
        /// Records a request. <paramref name="onComplete"/> runs when it is completed or
        /// replaced. A pending request is only replaced when <paramref name="replace"/> is true;
        /// returns whether the request was recorded.
        /// </summary>
        public bool RegisterRequest(T request, Action onComplete, bool replace)
        {
            Action previous;
            lock (_sync)
            {
                if (_request != null && !replace)
                {
                    return false;
                }

                previous = _onComplete;
                _request = request;
                _onComplete = onComplete;
            }

            previous?.Invoke();
            return true;
        }

        /// <summary>Completes the pending request: clears it and runs its completion.</summary>
        public void Complete()
        {
            Action onComplete;
            lock (_sync)
            {
                onComplete = _onComplete;
                _request = null;
                _onComplete = null;
            }

            onComplete?.Invoke();
        }
    }
}
