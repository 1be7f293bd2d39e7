using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace TelneMex.Utils
{
    /// <summary>
    /// Runs work on the main thread (at once when already there, else in the next frame) or on a worker.
    /// The Safe variants log an exception instead of letting it escape.
    /// </summary>
    public static class TaskUtil
    {
        public static void RunInMainThread(Action action)
        {
            if (Engine.IsMainThread)
            {
                action();
            }
            else
            {
                Engine.Post(action);
            }
        }

        public static void RunSafeInMainThread(Action action)
        {
            RunInMainThread(() => Safe(action));
        }

        public static void RunInBackground(Action action)
        {
            Task.Run(action);
        }

        public static void RunSafeInBackground(Action action)
        {
            Task.Run(() => Safe(action));
        }

        public static IEnumerator CreateEnumerator(Action action)
        {
            action();
            yield break;
        }

        private static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
