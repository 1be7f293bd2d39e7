/*
 * Base for poolable UI objects: it groups them by object name and shows or hides them as they are
 * created or pushed back.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TelneMex.PoolObject
{
    public class UiPoolObject : UIBehaviour, IPoolObject<string>
    {
        protected RectTransform UiTransform;

        public virtual string Group => name;

        /// <summary>
        /// Caches the RectTransform for subclasses; it is null until Awake has run.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            UiTransform = GetComponent<RectTransform>();
        }

        public virtual void Create()
        {
            gameObject.SetActive(true);
        }

        public virtual void OnPush()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Destroys the whole GameObject rather than keeping it inactive.
        /// </summary>
        public void FailedPush()
        {
            Debug.Log("FailedPush");
            Destroy(gameObject);
        }
    }
}
