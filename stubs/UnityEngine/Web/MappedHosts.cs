// Stand-in for the desktop around the engine's web layer, headless: System.Net.WebRequest (WebClient)
// sees each host of TELNEMEX_HOSTS through WebRequest.RegisterPrefix("https://host/"), whose requests go
// to the mapped local address; and the browser that Application.OpenURL starts, which for a mapped host
// GETs the address on a worker and follows redirects (to the sign-in callback on localhost).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class MappedHosts : IWebRequestCreate
    {
        private static readonly HashSet<string> Registered = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HttpClient Browser =
            new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>Registers a prefix for each host not registered yet (the address is looked up per request).</summary>
        internal static void Register(IEnumerable<string> hosts)
        {
            lock (Registered)
            {
                foreach (var host in hosts)
                {
                    if (Registered.Add(host)) WebRequest.RegisterPrefix("https://" + host + "/", new MappedHosts());
                }
            }
        }

#pragma warning disable SYSLIB0014
        public WebRequest Create(Uri uri) => WebRequest.CreateDefault(HostMap.Rewrite(uri));
#pragma warning restore SYSLIB0014

        /// <summary>The browser's visit of a mapped address: GET, following redirects, on a worker.</summary>
        internal static void Visit(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !HostMap.Entries().ContainsKey(uri.Host)) return;
            Task.Run(async () =>
            {
                try
                {
                    for (int hop = 0; hop < 10; hop++)
                    {
                        using var response = await Browser.GetAsync(HostMap.Rewrite(uri));
                        if ((int)response.StatusCode / 100 != 3 || response.Headers.Location == null) return;
                        uri = new Uri(uri, response.Headers.Location);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("browser: " + e.Message);
                }
            });
        }
    }
}
