using System;
using System.IO;
using LandeRo.Utils;

namespace LandeRo.Types
{
    public struct OrderSettings
    {
        public ClientOrderType clientOrderType;
        public bool isEmulationOn;
        public string joinKey;
        public bool isIceberg;
        public float stopPricePercentage;

        public readonly byte[] Serialize()
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    try
                    {
                        bw.Write((byte)this.clientOrderType);
                        bw.Write(this.isEmulationOn);
                        bw.Write(this.joinKey ?? "");
                        bw.Write(this.isIceberg);
                        bw.Write(this.stopPricePercentage);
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
                        this.clientOrderType = (ClientOrderType)br.ReadByte();
                        this.isEmulationOn = br.ReadBoolean();
                        this.joinKey = br.ReadString();
                        this.isIceberg = br.ReadBoolean();
                        this.stopPricePercentage = br.ReadSingle();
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
