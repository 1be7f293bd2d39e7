/*
 * Keeps lists of container listeners keyed by value Type and forwards container events to the
 * listeners registered for that Type. Subscribe and Unsubcribe edit the lists. Each Object* method
 * wraps its listener call in a lambda and passes it to Notify. Notify copies the current list and
 * hands the loop to TaskUtil.RunInMainThread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TelneMex.Utils;

namespace TelneMex.Core.Data.Containers.Detail
{
    // ReSharper disable once UnusedMember.Global
    public sealed class SubscriberManager : ISubscriberManager
    {
        /// <summary>
        /// Maps Type to List&lt;IContainerListener&gt;. Hashtable returns null for an absent key,
        /// which the as-casts below rely on.
        /// </summary>
        private readonly Hashtable _subscibers = new Hashtable();
        
        #region Implementation of ISubscriberManager

        /// <inheritdoc />
        public void Subscribe<TValue>(IContainerListener listener)
        {
            IList<IContainerListener> list = _subscibers[typeof(TValue)] as IList<IContainerListener>;
            if(list == null)
            {
                _subscibers[typeof(TValue)] = list = new List<IContainerListener>();
            }
            // There is no duplicate check: a listener added twice receives each event twice, and
            // one Unsubcribe call removes only one copy.
            list.Add(listener);
        }

        /// <inheritdoc />
        public void Unsubcribe<TValue>(IContainerListener listener)
        {
            IList<IContainerListener> list = _subscibers[typeof(TValue)] as IList<IContainerListener>;
            if(list != null)
            {
                list.Remove(listener);
            }
        }

        /// <inheritdoc />
        public void ObjectWasAdded<TKey, TValue>(object sender, TKey key, TValue value, Type type)
        {
            Notify(listener => listener.ObjectWasAdded(sender, key, value), type);
        }

        /// <inheritdoc />
        public void ObjectWasModified<TKey, TValue>(object sender, TKey key, TValue value, Type type)
        {
            Notify(listener => listener.ObjectWasModified(sender, key, value), type);
        }

        /// <inheritdoc />
        public void ObjectWasRemoved<TKey>(object sender, TKey key, Type type)
        {
            Notify(listener => listener.ObjectWasRemoved(sender, key, type), type);
        }

        /// <inheritdoc />
        public void ObjectDidError<TKey, TError>(object sender, TKey key, TError error, Type type)
        {
            Notify(listener => listener.ObjectDidError(sender, key, error, type), type);
        }

        #endregion

        private void Notify(Action<IContainerListener> action, Type type)
        {
            // Lookup uses the passed type exactly, so a listener subscribed for a base type gets
            // no events for a derived type.
            IList<IContainerListener> list = _subscibers[type] as IList<IContainerListener>;
            if(list == null)
            {
                return;
            }
            // The copy taken here is what gets notified, so later Subscribe or Unsubcribe calls
            // don't change a call already queued.
            List<IContainerListener> clonedList = list.ToList();
            TaskUtil.RunInMainThread((() => 
            {
                clonedList.ForEach(action);
            }));    
        }
    }
}
