/*
 * Reuses GameObjects through a first-in, first-out queue. The creator object supplies a new cell
 * whenever the queue is empty.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace TelneMex.Pool
{
    [Serializable]
    public class PoolController
    {
        [NotNull] private readonly Queue<GameObject> _pool;

        private readonly Transform _rootTransform;
        private readonly ICreatorOfPoolObject _parent;

        public PoolController([NotNull] ICreatorOfPoolObject parent, [NotNull] Transform rootTransform)
        {
            _pool = new Queue<GameObject>();
            _parent = parent;
            _rootTransform = rootTransform;
        }

        public virtual GameObject GetObject(int indexOfObject)
        {
            // A dequeued object is still a child of the root transform; the caller must reparent
            // it.
            return _pool.Count <= 0 ? _parent.CreateListViewCell() : _pool.Dequeue();
        }

        /// <summary>
        /// Reparents under the root without keeping its world position, since worldPositionStays is
        /// false.
        /// </summary>
        public virtual void ReturnObject(Transform go)
        {
            _pool.Enqueue(go.gameObject);
            go.SetParent(_rootTransform, false);
        }
    }
}
