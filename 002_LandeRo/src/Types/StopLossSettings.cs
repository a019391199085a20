using System;
using System.IO;
using LandeRo.Utils;

namespace LandeRo.Types
{
    public struct StopLossSettings
    {
        public bool isOn;
        public OrderType orderType;
        public TPSLStatus status;
        public float percentage;
        public float spread;
        public float stopLossDelay;
        public bool tralingIsOn;
        public float trailingSpread;

        public StopLossSettings(StopLossSettings other)
        {
            this = other;
        }

        public readonly byte[] Serialize()
        {
            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    try
                    {
                        bw.Write(this.isOn);
                        bw.Write((byte)this.orderType);
                        bw.Write((byte)this.status);
                        bw.Write(this.percentage);
                        bw.Write(this.spread);
                        bw.Write(this.stopLossDelay);
                        bw.Write(this.tralingIsOn);
                        bw.Write(this.trailingSpread);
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
                        this.isOn = br.ReadBoolean();
                        this.orderType = (OrderType)br.ReadByte();
                        this.status = (TPSLStatus)br.ReadByte();
                        this.percentage = br.ReadSingle();
                        this.spread = br.ReadSingle();
                        this.stopLossDelay = br.ReadSingle();
                        this.tralingIsOn = br.ReadBoolean();
                        this.trailingSpread = br.ReadSingle();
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
