/*
 * Keeps a pool of reusable HttpClient instances, one queue per base address, and sets the
 * process-wide TLS protocols the first time the class is touched. Claim takes a pooled client for
 * the address or builds a new one with gzip and deflate decompression. Release cancels the
 * client's pending requests, clears its default headers and puts it back in its address's queue,
 * and disposes it instead if any of those steps throws.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Managers
{
    public static class HttpClientManager
    {
        private static readonly ConcurrentDictionary<Uri, ConcurrentQueue<HttpClient>> _clients;

        static HttpClientManager()
        {
            _clients = new ConcurrentDictionary<Uri, ConcurrentQueue<HttpClient>>();

            LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"System default ServicePointManager.SecurityProtocol: {ServicePointManager.SecurityProtocol}");
            // This runs once, in the static constructor, before any client is claimed. It replaces
            // the setting for every ServicePoint in the process, not only for these clients.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            LandeRoUtils.MTLog(MTLogLevel.DEBUG, $"New System ServicePointManager.SecurityProtocol: {ServicePointManager.SecurityProtocol}");
        }

        public static HttpClient Claim(Uri baseAddress)
        {
            HttpClient client;
            if (!GetClientQueueBy(baseAddress).TryDequeue(out client))
            {
                // disposeHandler is true, so the client owns the handler and disposing the client
                // also disposes it.
                client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip }, true)
                {
                    BaseAddress = baseAddress
                };
            }
            return client;
        }

        public static void Release(this HttpClient client)
        {
            Uri baseAddress = null;

            try
            {
                // The address is read first so that the error log below can name it.
                baseAddress = client.BaseAddress;
                try
                {
                    client.CancelPendingRequests();
                }
                catch (ObjectDisposedException)
                {
                    // A client that is already disposed is dropped here: it is neither put back in
                    // a queue nor disposed again.
                    return;
                }

                // Headers are cleared so that the next caller of Claim does not inherit this
                // caller's headers.
                client.DefaultRequestHeaders.Clear();

                GetClientQueueBy(baseAddress).Enqueue(client);
            }
            catch (Exception ex)
            {
                MTLogger.Error(ex, $"Failed to release httpClient({baseAddress})");
                if (client != null)
                {
                    client.SafeDispose();
                }
            }
        }

        public static void SafeDispose(this HttpClient client)
        {
            try
            {
                client.Dispose();
            }
            catch
            {
                //ignore
            }
        }

        private static ConcurrentQueue<HttpClient> GetClientQueueBy(Uri baseAddress)
        {
            return _clients.GetOrAdd(baseAddress, (_) => new ConcurrentQueue<HttpClient>());
        }
    }
}
