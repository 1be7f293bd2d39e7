using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using Svelto.Tasks;
using UnityEngine;

namespace TelneMex.Utils
{
    /// <summary>
    /// Loads files and addresses through WWW; LoadFile runs the request on the main thread, so workers
    /// may call it and get their callback there.
    /// </summary>
    public static class FileLoader
    {
        public static IEnumerator CreateLoadFileTask(Uri uri, Action<WWW> ok, Action<string> error)
        {
            var www = new WWW(uri.AbsoluteUri);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                ok(www);
            }
            else
            {
                error(www.error);
            }
        }

        public static void LoadFile(Uri uri, Action<WWW> ok, Action<string> error)
        {
            CreateLoadFileTask(uri, ok, error).ThreadSafeRunOnSchedule(StandardSchedulers.coroutineScheduler);
        }

        public static void ComputeMd5Hash(Uri uri, Action<string, Exception> done)
        {
            try
            {
                using (var md5 = MD5.Create())
                using (var stream = File.OpenRead(uri.LocalPath))
                {
                    done(BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant(), null);
                }
            }
            catch (Exception e)
            {
                done(null, e);
            }
        }
    }
}
