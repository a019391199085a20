using LandeRo.Types;
using LandeRo.Utils;
using System;
using System.IO;

namespace LandeRo.Network
{
    public class KlineUpdateData : NetworkData
    {
        public long openTime;
        public double open;
        public double high;
        public double low;
        public double close;
        public double volume;

        public override byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                try
                {
                    bw.Write7BEInt64(openTime);
                    bw.Write(open);
                    bw.Write(high);
                    bw.Write(low);
                    bw.Write(close);
                    bw.Write(volume);

                    bw.Flush();
                    return ms.ToArray();
                }
                catch (Exception ex)
                {
                    LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                    return null;
                }
            }
        }

        public override bool Deserialize(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            using (BinaryReader br = new BinaryReader(ms))
            {
                try
                {
                    openTime = br.Read7BEInt64();
                    open = br.ReadDouble();
                    high = br.ReadDouble();
                    low = br.ReadDouble();
                    close = br.ReadDouble();
                    volume = br.ReadDouble();
                    return true;
                }
                catch (Exception ex)
                {
                    LandeRoUtils.MTLog(MTLogLevel.ERROR, ex.Message);
                    return false;
                }
            }
        }
    }
}
