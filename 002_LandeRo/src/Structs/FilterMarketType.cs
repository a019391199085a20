/*
 * Adds a single market type to the inherited time-range filter.
 */
using LandeRo.Types;
using System;

namespace LandeRo.Structs
{
    [Serializable]
    public class FilterMarketType : FilterTimeStamp
    {
        public MarketType marketType;
    }
}
