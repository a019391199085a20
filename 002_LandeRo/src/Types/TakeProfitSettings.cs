using System;
using System.IO;
using LandeRo.Utils;

namespace LandeRo.Types
{
    public struct TakeProfitSettings
    {
        public bool isOn;
        public OrderType orderType;
        public TPSLStatus status;
        public float percentage;
        public bool isIceberg;
        public bool useAutoPriceDown;
        public float autoPriceDownTimer;
        public float autoPriceDownStep;
        public float autoPriceDownLimit;

        public TakeProfitSettings(TakeProfitSettings other)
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
                        bw.Write(this.isIceberg);
                        bw.Write(this.useAutoPriceDown);
                        bw.Write(this.autoPriceDownTimer);
                        bw.Write(this.autoPriceDownStep);
                        bw.Write(this.autoPriceDownLimit);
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
                        this.isIceberg = br.ReadBoolean();
                        this.useAutoPriceDown = br.ReadBoolean();
                        this.autoPriceDownTimer = br.ReadSingle();
                        this.autoPriceDownStep = br.ReadSingle();
                        this.autoPriceDownLimit = br.ReadSingle();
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
