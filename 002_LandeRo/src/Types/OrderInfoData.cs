using System;
using System.IO;
using LandeRo.Utils;

namespace LandeRo.Types
{
    public struct OrderInfoData
    {
        public long algorithmId;
        public string orderComment;

        public readonly bool IsAlgoOrder => algorithmId > 0;

        public readonly bool IsManualOrder => !IsAlgoOrder;

        public readonly byte[] Serialize()
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    try
                    {
                        bw.Write(this.algorithmId);
                        bw.Write(this.orderComment ?? "");
                        bw.Flush();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        return null;
                    }
                }
                return ms.ToArray();
            }
        }

        public bool Deserialize(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                using (var br = new BinaryReader(ms))
                {
                    try
                    {
                        this.algorithmId = br.ReadInt64();
                        this.orderComment = br.ReadString();
                    }
                    catch (Exception e)
                    {
                        LandeRoUtils.MTLog(MTLogLevel.ERROR, e.Message);
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
