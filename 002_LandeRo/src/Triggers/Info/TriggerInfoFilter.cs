using System;

namespace LandeRo.Triggers.Info
{
    public class TriggerInfoFilter : ICloneable
    {
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
