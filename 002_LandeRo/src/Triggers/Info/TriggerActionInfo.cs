using System;

namespace LandeRo.Triggers.Info
{
    public class TriggerActionInfo : ICloneable
    {
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
