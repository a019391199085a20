/*
 * Bundles a list of groups and a list of algorithms, with a flag and an action code, into one
 * binary message. Each list is written as an Int32 count, then each entry as an Int32 length
 * followed by its own serialized bytes. Deserialize reads the same shape and appends to the lists.
 * The UpdateAlgorithm overloads and GetAlgorithmByID look entries up by id to refresh or fetch
 * them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo.Network
{
    public class AlgorithmListData : NetworkData
    {
        public bool isConfigList;
        public AlgorithmData.ActionType actionType;

        public List<AlgorithmGroupData>	groups;
        public List<AlgorithmData>		algorithms;

        public AlgorithmListData ()
        {
            groups = new List<AlgorithmGroupData>();
            algorithms = new List<AlgorithmData>();
        }
        
        public override byte[] Serialize ()
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter (stream);

            try
            {
                writer.Write(isConfigList);
                writer.Write((byte)actionType);
                
                // Groups come before algorithms, and Deserialize depends on that order.
                writer.Write(groups.Count);
                for (int i = 0; i < groups.Count; ++i)
                {
                    byte[] buf = groups[i].Serialize();
                    
                    writer.Write(buf.Length);
                    writer.Write(buf);
                }
                
                writer.Write(algorithms.Count);
                for (int i = 0; i < algorithms.Count; ++i)
                {
                    byte[] buf = algorithms[i].Serialize();
                    
                    writer.Write(buf.Length);
                    writer.Write(buf);
                }
                
                writer.Flush ();
            }
            catch (Exception e)
            {
                // A failure is only logged, and the bytes written up to that point are still
                // returned.
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
            }

            return stream.ToArray();
        }

        public override bool Deserialize (byte [] data)
        {
            using var stream = new MemoryStream (data);
            using var reader = new BinaryReader (stream);

            // The lists are recreated only if null, and existing entries are kept, so
            // deserializing into a used instance appends to what it already holds.
            if (groups == null)
            {
                groups = new List<AlgorithmGroupData>();
            }

            if (algorithms == null)
            {
                algorithms = new List<AlgorithmData>();
            }

            try
            {
                isConfigList = reader.ReadBoolean();
                actionType = (AlgorithmData.ActionType)reader.ReadByte();

                (int count, int byteCount) = (0, 0);

                count = reader.ReadInt32();
                for (int i = 0; i < count; ++i)
                {
                    byteCount = reader.ReadInt32();
                    // The length prefix bounds each group's bytes, so a group is read from its own
                    // slice and the reader stays aligned; the group is added whatever its own
                    // Deserialize returns.
                    byte[] buf = reader.ReadBytes(byteCount);
                    var group = new AlgorithmGroupData();
                    group.Deserialize(buf);
                    groups.Add(group);
                }
                
                count = reader.ReadInt32();
                for (int i = 0; i < count; ++i)
                {
                    byteCount = reader.ReadInt32();
                    byte[] buf = reader.ReadBytes(byteCount);
                    var algorithmData = new AlgorithmData();
                    algorithmData.Deserialize(buf);
                    algorithms.Add(algorithmData);
                }
            }
            catch (Exception e)
            {
                LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                return false;
            }

            return true;
        }

        public void UpdateAlgorithm(AlgorithmData algorithmData)
        {
            if (algorithms == null)
            {
                return;
            }
            
            // Find returns the first algorithm with a matching id, or null. With no match nothing
            // changes, and a match keeps its own id because CopyFrom skips it.
            var algorithm = algorithms.Find(x => x.id == algorithmData.id);

            algorithm?.CopyFrom(algorithmData);
        }

        public void UpdateAlgorithm(AlgorithmStatusData algorithmStatusData)
        {
            if (algorithms == null)
            {
                return;
            }
            
            var algorithm = algorithms.Find(x => x.id == algorithmStatusData.id);

            if (algorithm == null)
            {
                return;
            }

            // Only the two run flags are taken from the status message; every other field of the
            // stored algorithm stays as it was.
            algorithm.isProcessing = algorithmStatusData.isProcessing;
            algorithm.isRunning = algorithmStatusData.isRunning;
        }

        /// <summary>
        /// Returns null when the list is null or no algorithm has that id.
        /// </summary>
        public AlgorithmData GetAlgorithmByID(long algorithmId)
            => algorithms?.Find(x => x.id == algorithmId);
    }
}
