// Stand-in for Vivox's Unity SDK (VivoxUnity): the dictionary behind ChannelSessions, Participants and
// AvailableDevices, and the IAsyncResult handed out by the Begin* calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace VivoxUnity
{
    // Keeps insertion order; AfterKeyAdded follows an add, BeforeKeyRemoved precedes a removal.
    internal sealed class VivoxDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
    {
        private readonly List<TKey> keys = new List<TKey>();
        private readonly Dictionary<TKey, TValue> values = new Dictionary<TKey, TValue>();

        public event EventHandler<KeyEventArg<TKey>> AfterKeyAdded;
        public event EventHandler<KeyEventArg<TKey>> BeforeKeyRemoved;
        public event EventHandler<ValueEventArg<TKey, TValue>> AfterValueUpdated;

        public TValue this[TKey key] { get { return values[key]; } }
        public int Count { get { return keys.Count; } }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return values.TryGetValue(key, out value);
        }

        public void Add(TKey key, TValue value)
        {
            if (values.ContainsKey(key))
            {
                return;
            }
            keys.Add(key);
            values[key] = value;
            AfterKeyAdded?.Invoke(this, new KeyEventArg<TKey>(key));
        }

        public void Remove(TKey key)
        {
            if (!values.ContainsKey(key))
            {
                return;
            }
            BeforeKeyRemoved?.Invoke(this, new KeyEventArg<TKey>(key));
            keys.Remove(key);
            values.Remove(key);
        }

        public void Updated(TKey key, string propertyName)
        {
            TValue value;
            if (values.TryGetValue(key, out value))
            {
                AfterValueUpdated?.Invoke(this, new ValueEventArg<TKey, TValue>(key, value, propertyName));
            }
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            // A copy, so handlers may change the dictionary while it is walked.
            var snapshot = new List<TValue>();
            foreach (var key in keys)
            {
                snapshot.Add(values[key]);
            }
            return snapshot.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    // Completed on a later frame; End* rethrows the failure it completed with.
    internal sealed class VivoxAsyncResult : IAsyncResult
    {
        private readonly AsyncCallback callback;
        private ManualResetEvent waitHandle;
        private Exception failure;

        public VivoxAsyncResult(AsyncCallback callback)
        {
            this.callback = callback;
        }

        public bool IsCompleted { get; private set; }
        public bool CompletedSynchronously { get { return false; } }
        public object AsyncState { get { return null; } }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (waitHandle == null)
                {
                    waitHandle = new ManualResetEvent(IsCompleted);
                }
                return waitHandle;
            }
        }

        // Marks the call done (failed when failure is set) and runs the caller's callback.
        public void Complete(Exception failure)
        {
            this.failure = failure;
            IsCompleted = true;
            if (waitHandle != null)
            {
                waitHandle.Set();
            }
            if (callback != null)
            {
                callback(this);
            }
        }

        public void End()
        {
            if (!IsCompleted)
            {
                throw new InvalidOperationException("The call has not completed yet.");
            }
            if (failure != null)
            {
                throw failure;
            }
        }

        public static VivoxAsyncResult Of(IAsyncResult result)
        {
            var own = result as VivoxAsyncResult;
            if (own == null)
            {
                throw new ArgumentException("Not a result of this call.", "result");
            }
            return own;
        }
    }
}
