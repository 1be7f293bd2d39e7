/*
 * Holds released objects in one stack per key, so they can be reused later. Push adds a value to
 * its key's stack until the stack reaches the size limit. Pop takes the most recently pushed value
 * for a key, or null.
 */
using System.Collections.Generic;

namespace TelneMex.PoolObject
{
    /// <summary>
    /// Keeps up to a number of released objects per group for reuse.
    /// </summary>
    public class PoolManager<TKey, TValue> where TValue : class
    {
        /// <summary>
        /// The cap applies per key, not across all keys; with a cap of 0 nothing is ever kept.
        /// </summary>
        private readonly int _maxInstanceCount;
        private readonly Dictionary<TKey, Stack<TValue>> _groups = new Dictionary<TKey, Stack<TValue>>();

        public PoolManager(int maxInstanceCount)
        {
            _maxInstanceCount = maxInstanceCount;
        }

        public void Push(TKey key, TValue value)
        {
            if (!_groups.TryGetValue(key, out var group))
            {
                // The stack is created on the first push for a key, even when the cap then drops
                // the value.
                _groups[key] = group = new Stack<TValue>();
            }
            // Values past the cap are dropped silently; with cap 2, three pushes keep the first
            // two. The same object can be pushed twice.
            if (group.Count < _maxInstanceCount)
            {
                group.Push(value);
            }
        }

        public T Pop<T>(TKey key) where T : class, TValue
        {
            // The popped value is taken off the stack even when it is not a T, and the call then
            // returns null. A missing key or an empty stack also returns null.
            return _groups.TryGetValue(key, out var group) && group.Count > 0 ? group.Pop() as T : null;
        }
    }
}
