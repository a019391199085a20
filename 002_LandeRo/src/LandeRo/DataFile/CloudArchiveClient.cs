/*
 * Locates and downloads small archived data chunks, either from an HTTP server or, in local mode,
 * from a directory rooted at serverBase. GetIdxList turns a time interval into one index path per
 * UTC day. GetChunkFileNamesFromIndex lists the files under one index and keeps those whose
 * encoded time span overlaps the interval. GetDataChunk then fetches each chunk's bytes. Remote
 * calls put the reshaped access key after serverBase and block on the HTTP request. Failures are
 * logged and returned as an empty list or null instead of being thrown.
 */
using LandeRo.DataFile.Cloud;
using LandeRo.Managers;
using LandeRo.Types;
using LandeRo.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace LandeRo.DataFile
{
    public class CloudArchiveClient
    {
        private const long DAY_MS = 86400000L;

        private string _accessKey;
        private ExchangeType _exchangeType;
        private bool      _isLocal;
        
        /// <summary>
        /// An environment variable overrides the built-in default, and a non-null serverBase passed
        /// to the constructor overrides both. Remote paths are appended with no separator.
        /// </summary>
        private          string serverBase   = Environment.GetEnvironmentVariable("LANDERO_ARCHIVE_URL") ?? $"https://archive.example/";

        public CloudArchiveClient(ExchangeType exchangeType, string accessKey, string serverBase, bool useLocalAccess = false)
        {
            // Splits the key into path segments: the first two characters, the next two, then the
            // rest, so "abcdef12" becomes "ab/cd/ef12". A key shorter than four characters makes
            // Substring throw, and a null key throws as well.
            _accessKey = $"{accessKey.Substring(0, 2)}/{accessKey.Substring(2, 2)}/{accessKey.Substring(4, accessKey.Length - 4)}";
            _exchangeType = exchangeType;
            if (serverBase != null) this.serverBase = serverBase;
            this._isLocal = useLocalAccess;
        }

        /// <summary>
        /// Returns the path list of the small data chunk archives for specific market and time interval 
        /// </summary>
        /// <param name="startTimestamp">First timestamp</param>
        /// <param name="endTimestamp">Last timestamp</param>
        /// <param name="dataType"></param>
        /// <param name="market"></param>
        /// <param name="tradePair"></param>
        public List<string> GetIdxList(long startTimestamp, long endTimestamp, StorageType dataType, MarketType market, string tradePair)
        {
            MTLogger.Trace($"Get index from [{startTimestamp}] to [{endTimestamp}] or [{DateTimeOffset.FromUnixTimeMilliseconds(startTimestamp)}..{DateTimeOffset.FromUnixTimeMilliseconds(endTimestamp)}]");
            var startDt = DateTimeOffset.FromUnixTimeMilliseconds(startTimestamp);

            var idxList = new List<string>();

            // Starts at the UTC midnight at or before startTimestamp and steps one day at a time
            // through endTimestamp inclusive. For start 129600000 and end 259200000 it visits
            // 86400000, 172800000 and 259200000, giving three entries. A start after the end gives
            // an empty list.
            for (var mm = startTimestamp / DAY_MS * DAY_MS; mm <= endTimestamp; mm += DAY_MS)
            {
                MTLogger.Trace($"Added day [{DateTimeOffset.FromUnixTimeMilliseconds(mm)}] to the index.");

                startDt = DateTimeOffset.FromUnixTimeMilliseconds(mm);
                // The path uses the year and day-of-year of the UTC day. The ts query carries the
                // current time, so each call produces different URLs for the same day.
                idxList.Add($"/{_exchangeType.ToString().ToLowerInvariant()}/{dataType.ToString().ToLowerInvariant()}/{market.ToString().ToLower()}/{tradePair.ToLowerInvariant()}/{startDt.Year}/{startDt.DayOfYear}/?ts={LandeRoUtils.ToUnixTimeMilliseconds(DateTime.UtcNow)}");
            }

            return idxList;
        }

        /// <summary>
        /// Existing small data chunks determination for specified timestamp interval
        /// </summary>
        /// <param name="indexName">Full path to index</param>
        /// <param name="startTimestamp">Start timestamp</param>
        /// <param name="endTimestamp">Ending timestamp</param>
        /// <returns>List of the small data chunk archives</returns>
        public List<string> GetChunkFileNamesFromIndex(string indexName, long startTimestamp, long endTimestamp)
        {
            MTLogger.Trace($"Processing data for index [{indexName}] interval [{startTimestamp}..{endTimestamp}] or [{DateTimeOffset.FromUnixTimeMilliseconds(startTimestamp)}..{DateTimeOffset.FromUnixTimeMilliseconds(endTimestamp)}]");
            var chunkFileNameList = new List<string>();

            // Takes the directory part of the index path; matching chunk names are joined to it
            // below.
            var path = Path.GetDirectoryName(indexName);

            var files = new List<string>();
            try
            {
                if (!_isLocal)
                {
                    var client = HttpClientManager.Claim(new Uri(serverBase));
                    string jsonArray;
                    try
                    {
                        // Blocks on the request. Release is in finally, so it runs even when the
                        // request throws.
                        jsonArray = client.GetStringAsync(serverBase + _accessKey + "/" + indexName).Result;
                    }
                    finally
                    {
                        HttpClientManager.Release(client);
                    }

                    var objJsonArray = JsonConvert.DeserializeObject<AutoIndexJSON[]>(jsonArray);
                    if (objJsonArray != null)
                        foreach (var jo in objJsonArray)
                            if (jo?.type == "file" && jo.size > 0)
                                files.Add(jo.name);
                }
                else
                {
                    // Local mode lists the directory under serverBase directly and keeps only the
                    // file names.
                    files = new List<string>(Array.ConvertAll(Directory.GetFiles(serverBase + "/" + path), Path.GetFileName));
                }
            }
            catch (Exception e)
            {
                MTLogger.Error($"Exception [{e.Message}], while requesting data for [{serverBase}***/{indexName}]");
                // Any failure, such as an HTTP error, bad JSON or a missing directory, is logged
                // and yields an empty list.
                return chunkFileNameList;
            }

            if (files.Count < 1)
            {
                MTLogger.Debug($"Got empty data chunks list for [{indexName}]!");
                return chunkFileNameList;
            }


            MTLogger.Trace($"Got total {files.Count} files in index [{indexName}] interval [{startTimestamp}..{endTimestamp}] or [{DateTimeOffset.FromUnixTimeMilliseconds(startTimestamp)}..{DateTimeOffset.FromUnixTimeMilliseconds(endTimestamp)}]");
            foreach (var jFileName in files)
            {
                var items = jFileName.Split(".");

                // A name must start with two numeric dot-separated parts, an index and a bar
                // duration; anything else is silently skipped.
                if (items != null && items.Length > 1 && long.TryParse(items[0], out var i) && long.TryParse(items[1], out var barDur))
                {
                    // barDur times 1000 is the chunk length on the timestamps' millisecond scale.
                    // For "100.60.bin" the chunk begins at 100 × 60 × 1000 = 6000000 and ends at
                    // 6060000.
                    var chunkBeginTimestamp = i * barDur * 1000;
                    var chunkEndTimestamp = chunkBeginTimestamp + (barDur * 1000);
                    
                    if (LandeRoUtils.Overlap(startTimestamp, endTimestamp, chunkBeginTimestamp, chunkEndTimestamp))
                    {
                        MTLogger.Trace($"Data chunk name [{i}], filename: [{jFileName}] start TS=: [{chunkBeginTimestamp}] ms or [{DateTimeOffset.FromUnixTimeMilliseconds(chunkBeginTimestamp)}] match.");
                        // Returned names include the index directory, in the form GetDataChunk
                        // accepts.
                        chunkFileNameList.Add(path + "/" + jFileName);
                    }
                }
            }

            return chunkFileNameList;
        }

        /// <summary>
        /// Get the small data chunk archive
        /// </summary>
        /// <param name="chunkName">Name of chunk</param>
        /// <returns>null (if nothing was found) or received data</returns>
        public byte[] GetDataChunk(string chunkName)
        {
            if (_isLocal)
                return GetLocalDataChunk(chunkName);
            return GetRemoteDataChunk(chunkName);
        }

        /// <summary>
        /// Get the local small data chunk archive
        /// </summary>
        /// <param name="localPath">path to archive. Like [binance/agg/tick/BTCUSDT/2019-12-31-12-5000.bin]</param>
        /// <returns>null (if nothing was found) or received data</returns>
        public byte[] GetLocalDataChunk(string localPath)
        {
            try
            {
                // Local paths are joined to serverBase with a slash. A read failure is logged and
                // returns null.
                return File.ReadAllBytes(serverBase + "/" + localPath);
            }
            catch (Exception e)
            {
                MTLogger.Error($"Unable to read local data chunk from [{serverBase + "/" + localPath}], exception: [{e.Message}]");
            }

            return null;
        }
        /// <summary>
        /// Get the small data chunk archive
        /// </summary>
        /// <param name="dataUrl">path to archive. Like [binance/agg/tick/BTCUSDT/2019-12-31-12-5000.bin]</param>
        /// <returns>null (if nothing was found) or received data</returns>
        public byte[] GetRemoteDataChunk(string dataUrl)
        {
            var client = HttpClientManager.Claim(new Uri(serverBase));
            byte[] response = null;

            try
            {
                // The access-key segment sits between serverBase and the chunk path. Any
                // exception, including one wrapped by .Result, is logged and leaves response null.
                response = client.GetByteArrayAsync(serverBase + _accessKey + "/" + dataUrl).Result;
            }
            catch (Exception e)
            {
                MTLogger.Error($"Exception [{e.Message}], while requesting data for [{serverBase}***/{dataUrl}]");
            }
            finally
            {
                HttpClientManager.Release(client);
            }

            return response;
        }
    }
}
