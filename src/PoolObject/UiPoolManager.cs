/*
 * Global UI object pool that stores and hands out objects by group name. Pooled objects are parked
 * under one container. When a group has no stored object, the prefab is instantiated.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TelneMex.PoolObject
{
    public sealed class UiPoolManager : UIBehaviour
    {
        public int MaxInstanceCount = 128;

        [SerializeField] private RectTransform _container;

        private PoolManager<string, UiPoolObject> _poolManagerInstance;
        
        public static UiPoolManager Instance { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            // The most recent Awake sets the singleton, so a second manager replaces the first as
            // Instance.
            Instance = this;
            // MaxInstanceCount is read only here, so changing it later has no effect on this pool.
            _poolManagerInstance = new PoolManager<string, UiPoolObject>(MaxInstanceCount);
        }

        public void Push(UiPoolObject poolObject)
        {
            Push(poolObject.Group, poolObject);
        }

        private void Push(string groupKey, UiPoolObject poolObject)
        {
            // The object is stored under its group before it is reparented into the container.
            _poolManagerInstance.Push(groupKey, poolObject);
            poolObject.transform.SetParent(_container, false);
        }

        public T PopOrCreate<T>(T prefab) where T : UiPoolObject
        {
            var result = _poolManagerInstance.Pop<T>(prefab.Group);
            if (result == null)
            {
                // Create is called only on newly instantiated objects, not on ones taken from the
                // pool.
                result = CreateObject(prefab);
                result.Create();
            }

            return result;
        }

        private T CreateObject<T>(T prefab) where T : UiPoolObject
        {
            var go = Instantiate(prefab.gameObject, _container, false);
            var result = go.GetComponent<T>();
            // Unity names a clone with a "(Clone)" suffix. Resetting the name keeps the default
            // Group, which is the object name, the same as the prefab's, so pushed objects land in
            // the group that PopOrCreate searches.
            result.name = prefab.name;
            return result;
        }
    }
}
